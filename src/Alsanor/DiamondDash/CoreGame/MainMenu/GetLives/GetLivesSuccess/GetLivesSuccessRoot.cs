/*
 * A modal scene root for the get-lives success scene with no members of its own; all of its
 * behaviour comes from ModalSceneRoot, and the type lets commands find and load the scene.
 */
using UnityEngine;
using UnityEngine.UI;
using Alsanor.DiamondDash.Backend;
using Alsanor.DiamondDash.Commands;
using Alsanor.DiamondDash.Foundation;
using Alsanor.DiamondDash.Foundation.SceneRoot;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.Foundation.Utils.Coroutines;
using Alsanor.DiamondDash.MainPlayer;
using UnityEngine.SceneManagement;

namespace Alsanor.DiamondDash.CoreGame.MainMenu.GetLives.GetLivesSuccess {
    public class GetLivesSuccessRoot : ModalSceneRoot {
        
    }
}
