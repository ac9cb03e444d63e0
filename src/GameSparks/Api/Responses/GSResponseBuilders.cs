/*
 * Typed views over rating-leaderboard replies. The entry class adds a Rating accessor to the
 * standard leaderboard entry. Both response classes expose the data, first and last lists as
 * enumerables of those entries.
 */
using System.Collections.Generic;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Responses {
    public class _LeaderboardEntry_RatingLeaderboard : LeaderboardDataResponse._LeaderboardData
    {

        public _LeaderboardEntry_RatingLeaderboard(GameSparks.Core.GSData data) : base(data){}
    	
    	/// <summary>
    	/// Read from the wrapped data on each access; the long? type means callers must handle a
    	/// null Rating.
    	/// </summary>
    	public long? Rating {
    		get{ return response.GetNumber("Rating");}
    	}
    }

	public class LeaderboardDataResponse_RatingLeaderboard : LeaderboardDataResponse
	{
		public LeaderboardDataResponse_RatingLeaderboard(GameSparks.Core.GSData data) : base(data){}
		
		/// <summary>
		/// Every read builds a new enumerable over the raw "data" list and wraps each element as a
		/// _LeaderboardEntry_RatingLeaderboard.
		/// </summary>
		public GameSparks.Core.GSEnumerable<_LeaderboardEntry_RatingLeaderboard> Data_RatingLeaderboard {
			get{return new GameSparks.Core.GSEnumerable<_LeaderboardEntry_RatingLeaderboard>(response.GetObjectList("data"), (data) => { return new _LeaderboardEntry_RatingLeaderboard(data); }); }
		}
		/// <summary>
		/// Wraps the first list the same way as data; each read allocates a new enumerable, so code
		/// that iterates repeatedly can keep one result.
		/// </summary>
		public GameSparks.Core.GSEnumerable<_LeaderboardEntry_RatingLeaderboard> First_RatingLeaderboard {
			get{return new GameSparks.Core.GSEnumerable<_LeaderboardEntry_RatingLeaderboard>(response.GetObjectList("first"), (data) => { return new _LeaderboardEntry_RatingLeaderboard(data); }); }
		}
		/// <summary>
		/// Same pattern for the last list, with a new wrapper on each property read.
		/// </summary>
		public GameSparks.Core.GSEnumerable<_LeaderboardEntry_RatingLeaderboard> Last_RatingLeaderboard {
			get{return new GameSparks.Core.GSEnumerable<_LeaderboardEntry_RatingLeaderboard>(response.GetObjectList("last"), (data) => { return new _LeaderboardEntry_RatingLeaderboard(data); }); }
		}
	}

	/// <summary>
	/// Mirrors LeaderboardDataResponse_RatingLeaderboard for around-me replies, reading the same
	/// three field names.
	/// </summary>
	public class AroundMeLeaderboardResponse_RatingLeaderboard : AroundMeLeaderboardResponse
	{
		public AroundMeLeaderboardResponse_RatingLeaderboard(GameSparks.Core.GSData data) : base(data){}
		
		/// <summary>
		/// Each element of data becomes a _LeaderboardEntry_RatingLeaderboard only as it is
		/// enumerated through the factory lambda.
		/// </summary>
		public GameSparks.Core.GSEnumerable<_LeaderboardEntry_RatingLeaderboard> Data_RatingLeaderboard {
			get{return new GameSparks.Core.GSEnumerable<_LeaderboardEntry_RatingLeaderboard>(response.GetObjectList("data"), (data) => { return new _LeaderboardEntry_RatingLeaderboard(data); }); }
		}
		public GameSparks.Core.GSEnumerable<_LeaderboardEntry_RatingLeaderboard> First_RatingLeaderboard {
			get{return new GameSparks.Core.GSEnumerable<_LeaderboardEntry_RatingLeaderboard>(response.GetObjectList("first"), (data) => { return new _LeaderboardEntry_RatingLeaderboard(data); }); }
		}
		public GameSparks.Core.GSEnumerable<_LeaderboardEntry_RatingLeaderboard> Last_RatingLeaderboard {
			get{return new GameSparks.Core.GSEnumerable<_LeaderboardEntry_RatingLeaderboard>(response.GetObjectList("last"), (data) => { return new _LeaderboardEntry_RatingLeaderboard(data); }); }
		}
	}


}
