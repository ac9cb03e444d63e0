// Stand-in for the game's GameSparks backend (continued): ranked matchmaking (two players asking
// for the same match short code and group are paired; alone, MatchNotFoundMessage after
// MatchmakingWait), the rating leaderboard around the player, and friend challenges.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace StandInServer
{
    public sealed partial class Backend
    {
        /// <summary>
        /// Matchmaking here pairs the first two requests with the same match short code and group,
        /// always exactly two players, and reads no skill from the request, whereas GameSparks
        /// matches players on the request's skill within the thresholds and player counts the match
        /// is configured with.
        /// </summary>
        sealed class Waiting
        {
            public string PlayerId;
            public Timer Timer;
        }

        readonly Dictionary<string, Waiting> _queue = new Dictionary<string, Waiting>();

        JObject Matchmaking(JObject player, JObject request)
        {
            string playerId = (string)player["id"];
            string queueKey = (string)request["matchShortCode"] + "/" + (string)request["matchGroup"];
            LeaveQueue(playerId);
            if ((string)request["action"] == "cancel") return new JObject();
            if (string.IsNullOrEmpty((string)request["matchShortCode"])) return Error("matchShortCode", "REQUIRED");

            Waiting waiting;
            if (_queue.TryGetValue(queueKey, out waiting))
            {
                _queue.Remove(queueKey);
                waiting.Timer.Dispose();
                JObject found = new JObject
                {
                    ["@class"] = ".MatchFoundMessage",
                    ["matchId"] = NewId(),
                    ["participants"] = new JArray(Participant(Player(waiting.PlayerId)), Participant(player))
                };
                Push(waiting.PlayerId, found);
                Push(playerId, found);
                return new JObject();
            }

            waiting = new Waiting { PlayerId = playerId };
            waiting.Timer = new Timer(_ =>
            {
                lock (_lock)
                {
                    Waiting current;
                    if (!_queue.TryGetValue(queueKey, out current) || current != waiting) return;
                    _queue.Remove(queueKey);
                    waiting.Timer.Dispose();
                    Push(playerId, new JObject { ["@class"] = ".MatchNotFoundMessage" });
                }
            }, null, MatchmakingWait, Timeout.InfiniteTimeSpan);
            _queue[queueKey] = waiting;
            return new JObject();
        }

        void LeaveQueue(string playerId)
        {
            foreach (KeyValuePair<string, Waiting> entry in _queue.Where(e => e.Value.PlayerId == playerId).ToList())
            {
                entry.Value.Timer.Dispose();
                _queue.Remove(entry.Key);
            }
        }

        static JObject Participant(JObject player)
        {
            return new JObject
            {
                ["id"] = player["id"],
                ["displayName"] = player["displayName"],
                ["externalIds"] = player["externalIds"].DeepClone()
            };
        }

        JObject AroundMe(JObject player, JObject request)
        {
            if ((string)request["leaderboardShortCode"] != "RatingLeaderboard") return Error("leaderboardShortCode", "INVALID");
            int count = Math.Max(1, (int?)request["entryCount"] ?? 10);
            List<JObject> ranked = Players.Properties().Select(p => (JObject)p.Value)
                .Where(p => p["playerData"] is JObject)
                .OrderByDescending(Rating).ToList();
            int index = Math.Max(0, ranked.FindIndex(p => (string)p["id"] == (string)player["id"]));
            int first = Math.Max(0, Math.Min(index - count / 2, ranked.Count - count));
            JArray data = new JArray();
            for (int i = first; i < ranked.Count && i < first + count; i++)
            {
                // Entries carry no rank field, unlike GameSparks leaderboard data, which gives
                // each entry its rank.
                data.Add(new JObject
                {
                    ["userId"] = ranked[i]["id"],
                    ["userName"] = ranked[i]["displayName"],
                    ["Rating"] = Rating(ranked[i])
                });
            }
            return new JObject { ["data"] = data };
        }

        JObject Challenges { get { return (JObject)_db["challenges"]; } }

        // The challenge as the client reads it (challengeId, challengeMessage, challenger, currency1Wager).
        JObject ChallengeView(JObject challenge)
        {
            JObject challenger = Player((string)challenge["challenger"]);
            JObject view = new JObject
            {
                ["challengeId"] = challenge["id"],
                ["challengeMessage"] = challenge["challengeMessage"],
                ["challenger"] = new JObject
                {
                    ["name"] = challenger == null ? null : challenger["displayName"],
                    ["externalIds"] = challenger == null ? new JObject() : challenger["externalIds"].DeepClone()
                }
            };
            if (challenge["currency1Wager"] != null) view["currency1Wager"] = challenge["currency1Wager"];
            return view;
        }

        JObject CreateChallenge(JObject player, JObject request)
        {
            JArray users = request["usersToChallenge"] as JArray;
            if (users == null || users.Count == 0 || users.Any(u => Player((string)u) == null)) return Error("usersToChallenge", "INVALID");
            string id = NewId();
            JObject challenge = new JObject
            {
                ["id"] = id,
                ["challengeMessage"] = request["challengeMessage"],
                ["challenger"] = player["id"],
                ["challenged"] = users.DeepClone(),
                ["state"] = "ISSUED"
            };
            if (request["currency1Wager"] != null) challenge["currency1Wager"] = request["currency1Wager"];
            Challenges[id] = challenge;
            foreach (JToken user in users)
            {
                Push((string)user, new JObject { ["@class"] = ".ChallengeIssuedMessage", ["challenge"] = ChallengeView(challenge) });
            }
            return new JObject { ["challengeInstanceId"] = id };
        }

        // The waiting challenges, as the client asks for them: ISSUED (issued by me) or RECEIVED (issued to me).
        JObject ListChallenges(JObject player, JObject request)
        {
            string me = (string)player["id"];
            bool issued = (string)request["state"] == "ISSUED";
            IEnumerable<JObject> waiting = Challenges.Properties().Select(p => (JObject)p.Value)
                .Where(c => (string)c["state"] == "ISSUED" && (issued ? (string)c["challenger"] == me : c["challenged"].Any(u => (string)u == me)));
            return new JObject { ["challengeInstances"] = new JArray(waiting.Select(ChallengeView)) };
        }

        // Accept and decline are the challenged player's, withdraw the challenger's; only a waiting
        // challenge changes.
        JObject ChangeChallenge(JObject player, JObject request, string newState)
        {
            string me = (string)player["id"];
            string id = (string)request["challengeInstanceId"] ?? "";
            JObject challenge = Challenges[id] as JObject;
            bool allowed = challenge != null && (string)challenge["state"] == "ISSUED" &&
                (newState == "WITHDRAWN" ? (string)challenge["challenger"] == me : challenge["challenged"].Any(u => (string)u == me));
            if (!allowed) return Error("challengeInstanceId", "INVALID");
            challenge["state"] = newState;
            return new JObject();
        }
    }
}
