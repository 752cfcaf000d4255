/*
 * Unity component that toggles one inspector-chosen cheat each time the Button on the same
 * GameObject is clicked; the click listener is registered in Start.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Alsanor.DiamondDash.Cheats
{
    [RequireComponent(typeof(Button))]
    public class CheatToggleButton : MonoBehaviour
    {
        [SerializeField] private Cheating.Cheat Cheat;

        private void Start()
        {
            GetComponent<Button>().onClick.AddListener(OnClicked);
        }

        private void OnClicked()
        {
            Cheating.Switch(Cheat);
        }
    }
}
