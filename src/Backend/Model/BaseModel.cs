/*
 * An empty serializable class with only a parameterless constructor.
 */
using System;

namespace Backend.Model
{
    [Serializable]
    class BaseModel 
    {
        public BaseModel()
        {

        }
    }
}
