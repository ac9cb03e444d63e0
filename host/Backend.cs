// What a GameSparks backend holds from the game's configuration, which the host hands to the
// backend stand-in: the shop items' prices, the ranked entry fee, the XP table, the video ad
// timer and the story rewards (GS.RegisterGameData, sent on every connection).
using System;
using System.Collections.Generic;
using System.Linq;
using Chezz;
using GameSparks.Core;

namespace Host
{
    static class Backend
    {
        public static void RegisterPrices()
        {
            var prices = new Dictionary<string, long>();
            foreach (Item crown in Assets.Pieces.SelectMany(p => p.AvailableItems))
            {
                prices[crown.Id] = crown.Price;
            }
            foreach (SkinSet set in new[] { Assets.DefaultSkinSet, Assets.SkinSet2 })
            {
                prices[set.Id] = set.Price;
            }
            // The XP table is GameDataManager's own constant, read from a bare instance.
            var data = (GameDataManager)Activator.CreateInstance(typeof(GameDataManager), true);
            GS.RegisterGameData(prices, new Dictionary<string, long> { { "Ranked", Constants.kEntryPrice } }, data.XpPerLevel, Constants.kVideoTimer,
                Constants.kXpReward, Constants.kPawnReward, Assets.Rewards.ToDictionary(r => r.LevelIndex.ToString(), r => r.Item));
        }
    }
}
