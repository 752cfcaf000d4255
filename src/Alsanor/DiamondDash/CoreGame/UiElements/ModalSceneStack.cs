/*
 * Ordered list used as a stack of modal scenes: Push adds on top, Top returns the latest or null
 * when empty, and Remove takes a scene out from any position, not only the top.
 */
using UnityEngine;
using System.Collections.Generic;
using Alsanor.DiamondDash.Foundation.SceneRoot;

namespace Alsanor.DiamondDash.CoreGame.UiElements
{
    public class ModalSceneStack
    {
        List<AnimatedSceneRoot> _sceneList = new List<AnimatedSceneRoot>();

        public int Count { get { return _sceneList.Count; } }

        public void Push(AnimatedSceneRoot scene)
        {
            _sceneList.Add(scene);
        }

        public AnimatedSceneRoot Top()
        {
            if (_sceneList.Count == 0) return null;

            return _sceneList[_sceneList.Count - 1];
        }

        public void Remove(AnimatedSceneRoot scene)
        {
            // List.Remove drops only the first match, so a scene pushed twice stays in once.
            if (scene != null)
                _sceneList.Remove(scene);
        }

        public void Clear()
        {
            _sceneList.Clear();
        }
    }
}
