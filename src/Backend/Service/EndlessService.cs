/*
 * Wraps a lazily created endless-mode model and forwards raw backend data into it through
 * UpdateData.
 */
namespace Backend.Service
{
    using UnityEngine;

    using GameSparks.Core;
    using GameSparks.Api.Requests;
    using GameSparks.Api.Responses;

    public class EndlessService : ServiceBase
    {
        
        public EndlessService()
        {
        }

        public void UpdateData(GSData data)
        {
            EndlessModel.SetData(data);
        }
        
        private Model.EndlessModel endlessModel;
        /// <summary>
        /// Created on first access, so UpdateData always has a model to write into.
        /// </summary>
        public Model.EndlessModel EndlessModel
        {
            get
            {
                if (endlessModel == null)
                {
                    endlessModel = new Model.EndlessModel();
                }
                return endlessModel;
            }
        }

    }
}
