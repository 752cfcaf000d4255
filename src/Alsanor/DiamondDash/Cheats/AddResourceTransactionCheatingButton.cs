/*
 * Unity component for a cheat button. It holds a reward type chosen in the inspector and an
 * injected main player. RequireComponent makes Unity add a Button to the same GameObject whenever
 * this component is added.
 */
using UnityEngine;
using UnityEngine.UI;
using Alsanor.DiamondDash.Commands;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.GameResources;
using Alsanor.DiamondDash.MainPlayer;
using Alsanor.DiamondDash.MainPlayer.Transactions;
using Alsanor.DiamondDash.Services.SpinningWheel;
using Alsanor.DiamondDash.Utils;

namespace Alsanor.DiamondDash.Cheats
{
    [RequireComponent(typeof(Button))]
    public class AddResourceTransactionCheatingButton : MonoBehaviour
    {
        [SerializeField] private RewardType _rewardType;
        [Inject] private readonly IMainPlayer _mainPlayer;

        private void Start()
        {
 
        }

        private void OnButtonPressed()
        {
       
        }
    }
}
