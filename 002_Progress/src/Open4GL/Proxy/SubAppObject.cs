using System;

namespace Progress.Open4GL.Proxy
{
/// <summary>
/// An AppObject that shares the session pool of its parent and is bound to
/// one session: in a session-free pool it reserves a session of its own,
/// so that several requests (a transaction) run on the same session.
/// </summary>
public class SubAppObject : AppObject
{
	internal SubAppObject(AppObject parent)
	{
		initFrom(parent);
		if (SessionMode != 0)
		{
			SessionMode = 0;
			SessionID = SessionPool.reserveSession().SessionID;
		}
	}
}
}
