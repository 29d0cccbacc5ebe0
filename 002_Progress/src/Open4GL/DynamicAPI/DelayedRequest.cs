namespace Progress.Open4GL.DynamicAPI;

/** 
 * This interface is implemented by those objects that can send request parameter
 * data onto the connection of a session.
 */
#pragma warning disable 1591

internal interface DelayedRequest
{
	/// <summary>
	/// Parameter data is written onto whatever session is passed at send time.
	/// </summary>
	void sendRequest(Session session);

}
#pragma warning restore 1591
