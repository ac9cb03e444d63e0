/*
 * Defines two push-message types; each registers a factory for itself in GSMessage.handlers under
 * a string key and, when notified, passes itself to one static callback.
 */
using System;
using GameSparks.Api.Messages;

namespace GameSparks.Api.Messages {
	public class ScriptMessage_OpponentAccept : ScriptMessage
	{
		/// <summary>
		/// One delegate shared by all instances; assigning with = replaces any earlier subscriber,
		/// while += chains several.
		/// </summary>
		public static Action<ScriptMessage_OpponentAccept> Listener;
		public ScriptMessage_OpponentAccept(GameSparks.Core.GSData data) : base(data){}
    	
    	/// <summary>
    	/// A static constructor runs once, on first use of the type, so this factory is not
    	/// registered until something touches the class, such as assigning Listener.
    	/// </summary>
    	static ScriptMessage_OpponentAccept()
    	{
    		GSMessage.handlers.Add(".ScriptMessage_OpponentAccept", Create);
    	}
    		
    	private static ScriptMessage_OpponentAccept Create(GameSparks.Core.GSData data)
    	{
    		return new ScriptMessage_OpponentAccept(data);
    	}

		public override void NotifyListeners()
		{
			if(Listener != null)
			{	
				Listener(this);
			}
		}
    	
    }
	public class ScriptMessage_OpponentDecline : ScriptMessage
	{
		public static Action<ScriptMessage_OpponentDecline> Listener;
		public ScriptMessage_OpponentDecline(GameSparks.Core.GSData data) : base(data){}
    	
    	static ScriptMessage_OpponentDecline()
    	{
    		GSMessage.handlers.Add(".ScriptMessage_OpponentDecline", Create);
    	}
    		
    	private static ScriptMessage_OpponentDecline Create(GameSparks.Core.GSData data)
    	{
    		return new ScriptMessage_OpponentDecline(data);
    	}

		public override void NotifyListeners()
		{
			if(Listener != null)
			{	
				Listener(this);
			}
		}
    	
    }
}
