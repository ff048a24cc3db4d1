/*
 * Defines ServiceQueue, a queue of ints that adds only a parameterless constructor and no other
 * behavior.
 */
using System.Collections.Generic;

namespace Backend
{
	class ServiceQueue : Queue<int>
	{
		public ServiceQueue () { }
	}
}
