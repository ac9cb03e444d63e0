/*
 * Builds the SAVE_LOADOUT event as a LogEventRequest or a LogChallengeEventRequest, each with the
 * same sixteen optional fields. Six speeds and six cooldowns are sent as numbers, and
 * KingEquippedCrown, HasUserNameSetup, EquippedSkin and PublicData are sent as strings. Each
 * setter writes one key into the inherited request and returns the instance, so a caller chains as
 * many as it needs before sending. The constructor fixes the event key first, and BuildResponse
 * wraps the reply in the response type that matches the class.
 */
using GameSparks.Core;

namespace GameSparks.Api.Requests{
		public class LogEventRequest_SAVE_LOADOUT : GSTypedRequest<LogEventRequest_SAVE_LOADOUT, GameSparks.Api.Responses.LogEventResponse>
		{
			public LogEventRequest_SAVE_LOADOUT () : base("LogEventRequest"){
				// Set before any setter, so the key is in place even if the caller sets no loadout
				// fields.
				request.AddString("eventKey", "SAVE_LOADOUT");
			}
			override protected GameSparks.Core.GSTypedResponse BuildResponse (GameSparks.Core.GSObject response)
			{
				return new GameSparks.Api.Responses.LogEventResponse(response);
			}
			/// <summary>
			/// Example: new LogEventRequest_SAVE_LOADOUT().Set_PawnSpeed(3).Set_EquippedSkin("red")
			/// ends with three keys added here: eventKey, PawnSpeed as the number 3 and
			/// EquippedSkin as the text "red"; setters not called add nothing.
			/// </summary>
			public LogEventRequest_SAVE_LOADOUT Set_PawnSpeed( long value ) {
				  request.AddNumber("PawnSpeed", value);
				  return this;
			}
			public LogEventRequest_SAVE_LOADOUT Set_KingSpeed( long value ) {
				  request.AddNumber("KingSpeed", value);
				  return this;
			}
			public LogEventRequest_SAVE_LOADOUT Set_QueenSpeed( long value ) {
				  request.AddNumber("QueenSpeed", value);
				  return this;
			}
			public LogEventRequest_SAVE_LOADOUT Set_TowerSpeed( long value ) {
				  request.AddNumber("TowerSpeed", value);
				  return this;
			}
			public LogEventRequest_SAVE_LOADOUT Set_BishopSpeed( long value ) {
				  request.AddNumber("BishopSpeed", value);
				  return this;
			}
			public LogEventRequest_SAVE_LOADOUT Set_KnightSpeed( long value ) {
				  request.AddNumber("KnightSpeed", value);
				  return this;
			}
			/// <summary>
			/// The cooldown setters are declared in a different piece order than the speed setters;
			/// declaration order has no effect on what is sent.
			/// </summary>
			public LogEventRequest_SAVE_LOADOUT Set_PawnCooldown( long value ) {
				  request.AddNumber("PawnCooldown", value);
				  return this;
			}
			public LogEventRequest_SAVE_LOADOUT Set_TowerCooldown( long value ) {
				  request.AddNumber("TowerCooldown", value);
				  return this;
			}
			public LogEventRequest_SAVE_LOADOUT Set_KnightCooldown( long value ) {
				  request.AddNumber("KnightCooldown", value);
				  return this;
			}
			public LogEventRequest_SAVE_LOADOUT Set_BishopCooldown( long value ) {
				  request.AddNumber("BishopCooldown", value);
				  return this;
			}
			public LogEventRequest_SAVE_LOADOUT Set_QueenCooldown( long value ) {
				  request.AddNumber("QueenCooldown", value);
				  return this;
			}
			public LogEventRequest_SAVE_LOADOUT Set_KingCooldown( long value ) {
				  request.AddNumber("KingCooldown", value);
				  return this;
			}
			/// <summary>
			/// From here on the fields are strings, passed unchanged; HasUserNameSetup takes text
			/// rather than a bool.
			/// </summary>
			public LogEventRequest_SAVE_LOADOUT Set_KingEquippedCrown( string value ) {
				  request.AddString("KingEquippedCrown", value);
				  return this;
			}
			public LogEventRequest_SAVE_LOADOUT Set_HasUserNameSetup( string value ) {
				  request.AddString("HasUserNameSetup", value);
				  return this;
			}
			public LogEventRequest_SAVE_LOADOUT Set_EquippedSkin( string value ) {
				  request.AddString("EquippedSkin", value);
				  return this;
			}
			public LogEventRequest_SAVE_LOADOUT Set_PublicData( string value ) {
				  // PublicData is one string; nothing here inspects or encodes its contents.
				  request.AddString("PublicData", value);
				  return this;
			}

		}

		/// <summary>
		/// Mirrors the class above field for field with the same key names, so a key renamed in
		/// only one would make the two requests send different fields.
		/// </summary>
		public class LogChallengeEventRequest_SAVE_LOADOUT : GSTypedRequest<LogChallengeEventRequest_SAVE_LOADOUT, GameSparks.Api.Responses.LogChallengeEventResponse>
		{
			public LogChallengeEventRequest_SAVE_LOADOUT () : base("LogChallengeEventRequest"){
				request.AddString("eventKey", "SAVE_LOADOUT");
			}
			override protected GameSparks.Core.GSTypedResponse BuildResponse (GameSparks.Core.GSObject response)
			{
				return new GameSparks.Api.Responses.LogChallengeEventResponse(response);
			}
			public LogChallengeEventRequest_SAVE_LOADOUT SetChallengeInstanceId(string challengeInstanceId)
			{
				  // The only field this class adds beyond the plain request's sixteen.
				  request.AddString("challengeInstanceId", challengeInstanceId);
				  return this;
			}
			public LogChallengeEventRequest_SAVE_LOADOUT Set_PawnSpeed( long value ) {
				  // Numeric fields take longs, so a fractional speed such as 1.5 cannot be passed
				  // directly; an explicit cast turns it into 1.
				  request.AddNumber("PawnSpeed", value);
				  return this;
			}
			public LogChallengeEventRequest_SAVE_LOADOUT Set_KingSpeed( long value ) {
				  request.AddNumber("KingSpeed", value);
				  return this;
			}
			public LogChallengeEventRequest_SAVE_LOADOUT Set_QueenSpeed( long value ) {
				  request.AddNumber("QueenSpeed", value);
				  return this;
			}
			public LogChallengeEventRequest_SAVE_LOADOUT Set_TowerSpeed( long value ) {
				  request.AddNumber("TowerSpeed", value);
				  return this;
			}
			public LogChallengeEventRequest_SAVE_LOADOUT Set_BishopSpeed( long value ) {
				  request.AddNumber("BishopSpeed", value);
				  return this;
			}
			public LogChallengeEventRequest_SAVE_LOADOUT Set_KnightSpeed( long value ) {
				  request.AddNumber("KnightSpeed", value);
				  return this;
			}
			public LogChallengeEventRequest_SAVE_LOADOUT Set_PawnCooldown( long value ) {
				  request.AddNumber("PawnCooldown", value);
				  return this;
			}
			public LogChallengeEventRequest_SAVE_LOADOUT Set_TowerCooldown( long value ) {
				  request.AddNumber("TowerCooldown", value);
				  return this;
			}
			public LogChallengeEventRequest_SAVE_LOADOUT Set_KnightCooldown( long value ) {
				  request.AddNumber("KnightCooldown", value);
				  return this;
			}
			public LogChallengeEventRequest_SAVE_LOADOUT Set_BishopCooldown( long value ) {
				  request.AddNumber("BishopCooldown", value);
				  return this;
			}
			public LogChallengeEventRequest_SAVE_LOADOUT Set_QueenCooldown( long value ) {
				  request.AddNumber("QueenCooldown", value);
				  return this;
			}
			public LogChallengeEventRequest_SAVE_LOADOUT Set_KingCooldown( long value ) {
				  request.AddNumber("KingCooldown", value);
				  return this;
			}
			public LogChallengeEventRequest_SAVE_LOADOUT Set_KingEquippedCrown( string value ) {
				  request.AddString("KingEquippedCrown", value);
				  return this;
			}
			public LogChallengeEventRequest_SAVE_LOADOUT Set_HasUserNameSetup( string value ) {
				  request.AddString("HasUserNameSetup", value);
				  return this;
			}
			public LogChallengeEventRequest_SAVE_LOADOUT Set_EquippedSkin( string value ) {
				  request.AddString("EquippedSkin", value);
				  return this;
			}
			public LogChallengeEventRequest_SAVE_LOADOUT Set_PublicData( string value ) {
				  request.AddString("PublicData", value);
				  return this;
			}

		}

}
