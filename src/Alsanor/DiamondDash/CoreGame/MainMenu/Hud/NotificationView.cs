/*
 * Base class for HUD badges. When enabled, it hides the badge and then calls UpdateView every two
 * seconds until disabled. Subclasses override UpdateView to set the badge text and visibility.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.Injection;

namespace Alsanor.DiamondDash.CoreGame.MainMenu.Hud {

    [AddComponentMenu("[Menu]/Hud/NotificationRoot")]
    public class NotificationView : MonoBehaviour {
        
        [SerializeField]
        public RectTransform NotificationRoot;
        [SerializeField]
        public TextMeshProUGUI NotificationText;

        [Inject]
        protected CommandFactory _commandFactory;

        private void OnEnable(){
            // Hidden first so that no stale badge shows before the next update decides.
            NotificationRoot.gameObject.SetActive(false);
            StopUpdate();
            _coroutine = StartCoroutine(UpdateViewEnumerator());
        }

        private void OnDisable()
        {
            StopUpdate();
        }

        private void StopUpdate()
        {
            if (_coroutine != null)
            {
                StopCoroutine(_coroutine);
            }
        }

        Coroutine _coroutine;

        IEnumerator UpdateViewEnumerator()
        {
            var wait = new WaitForSeconds(2.00f);
            while(true)
            {
                // A null factory means injection has not happened yet, so updates are skipped
                // until it is set.
                if(_commandFactory!=null) UpdateView();
                yield return wait;
            }
        }

        public virtual void UpdateView()
        {
        }
    }
}
