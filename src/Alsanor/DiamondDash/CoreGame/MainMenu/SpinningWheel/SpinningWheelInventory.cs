/*
 * Holds one wheel's spin tickets and jackpot counters behind getter and setter pairs. With
 * MemberSerialization.Fields, Newtonsoft.Json serializes every field, public or private, and skips
 * properties, so these public fields are the stored form.
 */
using Newtonsoft.Json;

namespace Alsanor.DiamondDash.CoreGame.MainMenu.SpinningWheel
{
    [JsonObject(MemberSerialization.Fields)]
    public class SpinningWheelInventory: ISpinningWheelInventory
    {
        public int SpinTickets;
        public int JackpotBarCounter;
        public int JackpotsWonCounter;

        public int GetJackpotBarCounter()
        {
            return JackpotBarCounter;
        }

        public int GetJackpotsWonCounter()
        {
            return JackpotsWonCounter;
        }

        public int GetSpinTickets()
        {
            return SpinTickets;
        }
        
        public void SetSpinTickets(int spinTickets)
        {
            SpinTickets = spinTickets;
        } 
        
        public void SetJackpotsWonCounter(int jackpotsWonCounter)
        {
            JackpotsWonCounter = jackpotsWonCounter;
        }

        public void SetJackpotBarCounter(int value)
        {
            JackpotBarCounter = value;
        }
    }
}
