/*
 * Supplies the device id, Facebook token, Facebook id and serialized player, tournament and
 * Facebook data as strings; MigrateFacebookToken is the only member that returns nothing.
 */
namespace Alsanor.DiamondDash.Migration
{
    public interface IClientMigrationImpl
    {
        string GetDeviceId();
        void MigrateFacebookToken();
        string GetFacebookAccessToken();
        string GetFacebookId();
        string GetMainPlayerData();
        string GetWeeklyTournamentData();
        string GetFacebookData();
    }
}
