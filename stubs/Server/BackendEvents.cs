// Stand-in for the game's GameSparks backend (continued): the LogEvent / LogChallengeEvent keys the
// game sends, answered from the player's stored record and what the request carries.
using System;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace StandInServer
{
    public sealed partial class Backend
    {
        static readonly string[] LoadoutKeys =
        {
            "HasUserNameSetup", "PawnSpeed", "TowerSpeed", "KnightSpeed", "BishopSpeed", "QueenSpeed", "KingSpeed",
            "PawnCooldown", "TowerCooldown", "KnightCooldown", "BishopCooldown", "QueenCooldown", "KingCooldown",
            "KingEquippedCrown", "EquippedSkin", "PublicData"
        };

        const int DefaultRating = 1000;   // the client's own default (UserDataManager, ChezzPhotonManager)
        const int DefaultVideoCredit = 10; // the client's own default for videoCredit (UserDataManager)

        JObject LogEvent(JObject player, JObject request)
        {
            string key = (string)request["eventKey"];
            JObject data = PlayerData(player, false);
            switch (key)
            {
                case "LOAD_PLAYER":
                {
                    if (data == null) return Script(new JObject());
                    JObject script = Levels(player);
                    script["region"] = data["region"] ?? 0;
                    JObject answer = (JObject)data.DeepClone();
                    answer["level"] = script["level"];
                    answer["rating"] = Rating(player);
                    script["player_Data"] = answer;
                    return Script(script);
                }
                case "SAVE_LOADOUT":
                    data = PlayerData(player, true);
                    foreach (string k in LoadoutKeys)
                    {
                        if (request[k] != null) data[k] = request[k];
                    }
                    return Script(Levels(player));
                case "SAVE_PROGRESSION":
                {
                    // A profile made fresh on the device may not overwrite progress the server holds.
                    if ((string)request["isNewProfile"] == "True" && data != null && (data["currentLevel"] != null || data["currentStory"] != null))
                        return Error("error", "conflict");
                    data = PlayerData(player, true);
                    int reached = (int?)data["currentLevel"] ?? 0;
                    if (request["currentLevel"] != null) data["currentLevel"] = request["currentLevel"];
                    // Each level newly reached gives the story rewards of the game's data, as the
                    // game itself grants them when the save can't reach the server.
                    for (int level = reached + 1; level <= ((int?)data["currentLevel"] ?? 0); level++)
                    {
                        player["xp"] = (long)player["xp"] + ((long?)Registered["storyXp"] ?? 0);
                        player["currency1"] = (long)player["currency1"] + ((long?)Registered["storyPawns"] ?? 0);
                        string item = Registered["storyItems"] is JObject ? (string)Registered["storyItems"][level.ToString()] : null;
                        JObject goods = (JObject)player["virtualGoods"];
                        if (item != null) goods[item] = ((long?)goods[item] ?? 0) + 1;
                    }
                    if (request["currentStory"] != null) data["currentStory"] = request["currentStory"];
                    JObject script = Levels(player);
                    script["pawns"] = player["currency1"];
                    script["inventory"] = player["virtualGoods"].DeepClone();
                    return Script(script);
                }
                case "SAVE_REGION":
                    PlayerData(player, true)["region"] = request["region"];
                    return Script(new JObject());
                case "ADD_XP":
                    player["xp"] = (long)player["xp"] + ((long?)request["xp"] ?? 0);
                    return Script(Levels(player));
                case "START_GAME":
                {
                    string mode = (string)request["GameMode"];
                    long fee = (long?)(Registered["entryFees"] is JObject ? Registered["entryFees"][mode ?? ""] : null) ?? 0;
                    long balance = (long)player["currency1"];
                    if (balance < fee) return Error("pawns", "INSUFFICIENT_FUNDS");
                    player["currency1"] = balance - fee;
                    string id = NewId();
                    _db["games"][id] = new JObject { ["player"] = player["id"], ["GameMode"] = mode, ["started"] = DateTime.UtcNow };
                    JObject script = new JObject
                    {
                        ["gameData"] = new JObject { ["_id"] = new JObject { ["$oid"] = id }, ["GameMode"] = mode },
                        ["pawns"] = player["currency1"]
                    };
                    return Script(script);
                }
                case "UDPATE_RATING":
                {
                    Game(request)["rating"] = new JObject { ["OpponentId"] = request["OpponentId"], ["Win"] = request["Win"], ["by"] = player["id"] };
                    // One call moves both ratings (plain Elo, K 32); a bot opponent has no record.
                    JObject opponent = Player((string)request["OpponentId"]);
                    int mine = Rating(player), theirs = opponent == null ? DefaultRating : Rating(opponent);
                    int change = (int)Math.Round(32 * (((string)request["Win"] == "win" ? 1 : 0) - 1 / (1 + Math.Pow(10, (theirs - mine) / 400.0))));
                    SetRating(player, mine + change);
                    if (opponent != null) SetRating(opponent, theirs - change);
                    return Script(new JObject());
                }
                case "UDPATE_CHALLENGE":
                {
                    JObject challenge = _db["challenges"][(string)request["challengeInstanceId"] ?? ""] as JObject;
                    if (challenge == null) return Error("challengeInstanceId", "INVALID");
                    if (!(challenge["results"] is JObject)) challenge["results"] = new JObject();
                    challenge["results"][(string)player["id"]] = new JObject { ["GameId"] = request["GameId"], ["OpponentId"] = request["OpponentId"], ["Win"] = request["Win"] };
                    return Script(new JObject());
                }
                case "WIN_GAME":
                case "LOSE_GAME":
                {
                    JObject game = Game(request);
                    game["result"] = key == "WIN_GAME" ? "win" : "lose";
                    // A win in a game started as Ranked (the bot match too) gives that mode's entry
                    // fee as the prize, as the game records it (MatchMakingReward).
                    if (key == "WIN_GAME" && (string)game["GameMode"] == "Ranked" && Registered["entryFees"] is JObject)
                        player["currency1"] = (long)player["currency1"] + ((long?)Registered["entryFees"]["Ranked"] ?? 0);
                    JObject script = Levels(player);
                    script["rating"] = Rating(player);
                    script["pawns"] = player["currency1"];
                    return Script(script);
                }
                case "GetPlayerInfo":
                {
                    JObject other = Player((string)request["id"]);
                    if (other == null) return Error("id", "NOT_FOUND");
                    JObject otherData = (JObject)(PlayerData(other, false) ?? new JObject()).DeepClone();
                    otherData["region"] = otherData["region"] ?? 0;
                    otherData["level"] = Levels(other)["level"];
                    otherData["rating"] = Rating(other);
                    return Script(new JObject { ["player_Data"] = otherData, ["displayName"] = other["displayName"] });
                }
                case "ReadyForRanked":
                {
                    string opponent = (string)request["OpponentId"];
                    if (Player(opponent) == null) return Error("OpponentId", "NOT_FOUND");
                    string extCode = (string)request["Accept"] == "true" ? "OpponentAccept" : "OpponentDecline";
                    Push(opponent, new JObject { ["@class"] = ".ScriptMessage", ["extCode"] = extCode, ["data"] = new JObject { ["playerId"] = player["id"] } });
                    return Script(new JObject());
                }
                case "WatchVideoAds":
                {
                    data = PlayerData(player, true);
                    double now = (DateTime.UtcNow - DateTime.UnixEpoch).TotalMilliseconds;
                    double next = (double?)data["lastVideoAdsTimestamp"] ?? 0;
                    if (now < next) return Error("videoTimestamp", "WAIT");
                    long credit = (long?)data["videoCredit"] ?? DefaultVideoCredit;
                    player["currency1"] = (long)player["currency1"] + credit;
                    data["lastVideoAdsTimestamp"] = now + ((double?)Registered["videoTimer"] ?? 0);
                    return Script(new JObject { ["credit"] = credit, ["videoTimestamp"] = data["lastVideoAdsTimestamp"] });
                }
            }
            return Error("eventKey", "INVALID");
        }

        static JObject Script(JObject scriptData)
        {
            return new JObject { ["scriptData"] = scriptData };
        }

        // player_Data exists once the player has saved anything; LOAD_PLAYER answers without it before.
        static JObject PlayerData(JObject player, bool create)
        {
            if (!(player["playerData"] is JObject) && create) player["playerData"] = new JObject();
            return player["playerData"] as JObject;
        }

        // The new rating joins the last ten kept for the profile's graph, as the result screen keeps them.
        static void SetRating(JObject player, int rating)
        {
            JObject data = PlayerData(player, true);
            JArray history = data["ratingHistory"] as JArray ?? new JArray(Rating(player));
            history.Add(rating);
            while (history.Count > 10) history.RemoveAt(0);
            data["ratingHistory"] = history;
            data["rating"] = rating;
        }

        static int Rating(JObject player)
        {
            JObject data = PlayerData(player, false);
            return data == null ? DefaultRating : ((int?)data["rating"] ?? DefaultRating);
        }

        JObject Game(JObject request)
        {
            string id = (string)request["GameId"] ?? "";
            if (!(_db["games"][id] is JObject)) _db["games"][id] = new JObject();
            return (JObject)_db["games"][id];
        }

        // xp with its level and level bounds, read from the XP table the host registers (the game's
        // GameDataManager: cumulative XP per level; past the last, nextLevelXp is -1).
        JObject Levels(JObject player)
        {
            long xp = (long)player["xp"];
            int[] table = Registered["xpPerLevel"] is JArray ? Registered["xpPerLevel"].Select(t => (int)t).ToArray() : new int[0];
            int level = 0;
            while (level < table.Length && table[level] <= xp) level++;
            return new JObject
            {
                ["xp"] = xp,
                ["level"] = level,
                ["prevLevelXp"] = level > 0 ? table[level - 1] : 0,
                ["nextLevelXp"] = level < table.Length ? table[level] : -1
            };
        }
    }
}
