/*
 * Declares an empty class whose only member is a parameterless constructor.
 */
using Backend.Model;
using GameSparks.Api.Responses;
using GameSparks.Core;

namespace Backend.Service
{
    public class ArenaService
    {
        public ArenaService()
        {
        }
    }
}
