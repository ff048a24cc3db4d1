// GameSparks stand-in (client replacement): GameSparks.Core.GSTypedResponse, the base of every
// response and message, written from its callers in src.
namespace GameSparks.Core
{
    /// <summary>A response or message read from its JSON object.</summary>
    public abstract class GSTypedResponse
    {
        /// <summary>The whole object (never null; an empty object when built from null).</summary>
        protected GSData response;

        protected GSTypedResponse(GSData response)
        {
            this.response = response ?? new GSData();
        }

        /// <summary>The whole object.</summary>
        public GSData BaseData => response;

        /// <summary>The object's "scriptData".</summary>
        public GSData ScriptData => response.GetGSData("scriptData");

        /// <summary>True when the object carries an "error".</summary>
        public bool HasErrors => response.ContainsKey("error");

        /// <summary>The object's "error".</summary>
        public GSData Errors => response.GetGSData("error");

        /// <summary>The object as JSON text.</summary>
        public string JSONString => response.JSON;
    }
}
