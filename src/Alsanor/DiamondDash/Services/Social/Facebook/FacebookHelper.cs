/*
 * Matches Facebook friends against weekly tournament players by Facebook user id, in two
 * directions: one keeps the friend entries that have a matching player, the other collects the
 * matching player models. Each lookup scans the player list with List.Find, so only the first
 * player whose FacebookUserData carries the friend's UserId is used, and players with no
 * FacebookUserData never match. An optional predicate receives the friend and its matched player
 * and can reject the pair, and an optional maxSize caps the result. If either input is null or
 * empty, the result is an empty collection, never null.
 */
using System.Collections.Generic;
using Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.WeeklyTournament.Models;
using Alsanor.DiamondDash.Foundation.Commands;

namespace Alsanor.DiamondDash.Services.Social.Facebook
{
    public static class FacebookHelper
    {
        /// <summary>
        /// Copies each friend's UserId into a new list in enumeration order; duplicate and null ids
        /// are kept as they are.
        /// </summary>
        public static IEnumerable<string> GetUserIdsFromFacebookFriends(
            IEnumerable<FacebookUserData> friends)
        {
            List<string> userIdList = new List<string>();
            foreach (FacebookUserData friend in friends)
            {
                userIdList.Add(friend.UserId);
            }
            return userIdList;
        }

        public static Dictionary<string, FacebookUserData> GetFacebookFriendsFilteredByWTPlayers(
            Dictionary<string, FacebookUserData> fbUser,
            List<WeeklyTournamentPlayerModel> wtPlayers,
            System.Func<FacebookUserData, WeeklyTournamentPlayerModel, bool> acceptFilters = null)
        {
            // The null literal binds to the int? maxSize parameter of the overload below, so this
            // form applies no size cap.
            return GetFacebookFriendsFilteredByWTPlayers(fbUser, wtPlayers, null, acceptFilters);
        }

        public static Dictionary<string, FacebookUserData> GetFacebookFriendsFilteredByWTPlayers(
            Dictionary<string, FacebookUserData> fbUser,
            List<WeeklyTournamentPlayerModel> wtPlayers,
            int? maxSize = null,
            System.Func<FacebookUserData, WeeklyTournamentPlayerModel, bool> acceptFilters = null)
        {
            Dictionary<string, FacebookUserData> fbFriends = new Dictionary<string, FacebookUserData>();

            if (fbUser == null || fbUser.Count == 0)
            {
                return fbFriends;
            }
            if (wtPlayers == null || wtPlayers.Count == 0)
            {
                return fbFriends;
            }

            // Walks the dictionary in its enumeration order, which decides which friends survive a
            // cap; the result keeps the source keys.
            foreach (KeyValuePair<string, FacebookUserData> item in fbUser)
            {
                string facebookUserId = item.Value.UserId;
                WeeklyTournamentPlayerModel wtPlayer = wtPlayers.Find(wtP => wtP.FacebookUserData != null && wtP.FacebookUserData.UserId == facebookUserId);
                if (wtPlayer != null)
                {
                    // The cap is checked only after a matching player is found and before the
                    // predicate runs. With maxSize 2 and matches A, B and C, A and B are added and
                    // the loop stops on C. A match that the predicate rejects does not count
                    // toward the cap.
                    if (maxSize.HasValue && fbFriends.Count >= maxSize)
                        break;

                    if (acceptFilters != null && !acceptFilters(item.Value, wtPlayer))
                        continue;
                    fbFriends[item.Key] = item.Value;
                }
            }           
            return fbFriends;
        }

        public static List<WeeklyTournamentPlayerModel> GetWTPlayersFilteredByFacebookFriends(
            Dictionary<string, FacebookUserData> fbUser,
            List<WeeklyTournamentPlayerModel> wtPlayers,
            System.Func<FacebookUserData, WeeklyTournamentPlayerModel, bool> acceptFilters = null)
        {
            return GetWTPlayersFilteredByFacebookFriends(fbUser, wtPlayers, null, acceptFilters);
        }

        public static List<WeeklyTournamentPlayerModel> GetWTPlayersFilteredByFacebookFriends(
            Dictionary<string, FacebookUserData> fbUser,
            List<WeeklyTournamentPlayerModel> wtPlayers,
            int? maxSize = null,
            System.Func<FacebookUserData, WeeklyTournamentPlayerModel, bool> acceptFilters = null)
        {
            var validWTPlayers = new List<WeeklyTournamentPlayerModel>();
            if (fbUser == null || fbUser.Count == 0)
            {
                return validWTPlayers;
            }
            if (wtPlayers == null || wtPlayers.Count == 0)
            {
                return validWTPlayers;
            }

            foreach (var item in fbUser)
            {
                // Here the cap is checked before every entry, matched or not, so the loop ends as
                // soon as maxSize players are collected; a maxSize of 0 returns an empty list.
                if (maxSize.HasValue && validWTPlayers.Count >= maxSize)
                    break;

                string facebookUserId = item.Value.UserId;
                // If two friend entries carry the same UserId, they find the same player, and that
                // player is added twice.
                WeeklyTournamentPlayerModel wtPlayer = wtPlayers.Find(wtP => wtP.FacebookUserData != null && wtP.FacebookUserData.UserId == facebookUserId);
                if (wtPlayer != null)
                {
                    if (acceptFilters != null && !acceptFilters(item.Value, wtPlayer))
                        continue;
                    validWTPlayers.Add(wtPlayer);
                }
            }
            return validWTPlayers;
        }
    }
}
