using System;
using Beldera.Gameserver.Model;
namespace Beldera.Gameserver{
	/**
	 *  Interface to implement for command types
	 */
	public interface IRequest{
		/// <summary>
		/// Takes the response body as text and returns it as a result model.
		/// </summary>
		Model.IAPIResult ParseResult(String data);

		void CallError();

		void CallSuccess();

		/// <summary>
		/// Form fields to be sent in the POST body of the request.
		/// </summary>
		UnityEngine.WWWForm GetPostData();
		bool IgnoreVersion{get;set;}
	}
	/**
	 *  Platform to communicate with
	 */
	public enum Platform{Facebook,iOS,GameService,NoPlatform,Android}
	/**
	 *  Progresses of the communication
	 */
	public enum Progress{End,Starting,WaintingForResponse}
	/**
	 *  Connection status
	 */
	public enum Status{Disconnected,Connected}
}
