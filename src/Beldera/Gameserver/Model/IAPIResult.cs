/*
 * Base fields for a server result, plus a Response subtype that adds a log type.
 */
using UnityEngine;
using Newtonsoft.Json;

namespace Beldera.Gameserver.Model
{
	public abstract class IAPIResult
	{
		public string token;
		public string error;
        public int errorCode;
        public string response;
    }

    public class Response : IAPIResult
    {
        public string log_type;
    }
}
