/*
 * Declares an internal service class that derives from ServiceBase and adds only an empty
 * constructor.
 */
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.Core;

namespace Backend.Service
{
	internal class UtilityService : ServiceBase
	{
		public UtilityService() { }
	}
}
