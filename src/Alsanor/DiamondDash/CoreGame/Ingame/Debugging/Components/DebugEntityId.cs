/*
 * Debug label that shows the id of an EntityView's entity on a TextMeshPro on the same object,
 * refreshed every frame.
 */
using System;
using PuzzleCore;
using TMPro;

using UnityEngine;

namespace Alsanor.DiamondDash.CoreGame.Ingame.Debugging.Components
{
    [RequireComponent(typeof(TextMeshPro))]
    public class DebugEntityId : MonoBehaviour
    {
        [SerializeField] private EntityView _entityView;
        private TextMeshPro _text;

        /// <summary>
        /// Throws in Awake when either the text component or the inspector-assigned view is
        /// missing, so Update can use both without checks.
        /// </summary>
        private void Awake()
        {
            this._text = GetComponent<TextMeshPro>();
            if (this._text == null)
            {
                throw new ArgumentNullException("DebugEntityId Awake Failure: no text component available!");
            }

            if (this._entityView == null)
            {
                throw new ArgumentNullException("DebugEntityId Awake Failure: no entity view component available!");
            }
        }

        public void Update()
        {
            this._text.text = _entityView.entity.id.ToString();
        }
    }
}
