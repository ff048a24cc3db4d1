// GameSparks stand-in (client replacement): GameSparks.Core.GSEnumerable<T>, written from its callers
// in src (StoreService, LeaderboardService and the generated Responses.cs).
using System;
using System.Collections;
using System.Collections.Generic;

namespace GameSparks.Core
{
    /// <summary>Wraps each object of a JSON list through a creator. A null list enumerates as empty.</summary>
    public class GSEnumerable<T> : IEnumerable<T>
    {
        private readonly List<object> data;
        private readonly Func<GSData, T> creator;

        public GSEnumerable(List<object> data, Func<GSData, T> creator)
        {
            this.data = data;
            this.creator = creator;
        }

        public IEnumerator<T> GetEnumerator()
        {
            if (data == null || creator == null)
            {
                yield break;
            }
            foreach (object item in data)
            {
                if (item is GSData gs)
                {
                    yield return creator(gs);
                }
                else if (item is IDictionary<string, object> dict)
                {
                    yield return creator(new GSData(dict));
                }
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
