using Newtonsoft.Json.Linq;

namespace Alsanor.DiamondDash.Services
{
    /// <summary>
    /// Used to check whether the db wants to initiate an update and which type of popup is required
    /// this is delivered by the gameSetup call as part of the applicationSetup Section
    /// </summary>
	public class UpdateChecker
	{

	    public enum Mode
	    {
	        Off,
	        FriendlyForce,
	        Force
	    }

	    public Mode UpdateMode { get; private set; }

	    public UpdateChecker ()
		{
		}

	    /// <summary>
	    /// Resets to Off first, so a missing or unknown value turns off any earlier update request.
	    /// </summary>
	    public void UpdateFromGameSetupCall(JObject applicationSetupSection)
	    {
	        UpdateMode = Mode.Off;

	        // Convert.ToString turns a missing key into an empty string, which falls through to
	        // Off. Only the exact strings "1" and "force" are matched.
	        var iosForceUpdate = System.Convert.ToString(applicationSetupSection["ios_force_update"]);
	        if (iosForceUpdate == "1")
	        {
	            UpdateMode = Mode.FriendlyForce;
	            Utils.WooDebug.Log("UpdateMode " + UpdateMode);
	        }
	        else if (iosForceUpdate == "force")
	        {
	            UpdateMode = Mode.Force;
	            Utils.WooDebug.Log("UpdateMode " + UpdateMode);
	        }
	    }
	}
}
