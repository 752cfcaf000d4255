/*
 * Shows a full-screen error overlay from a separate additive scene when ShowException is called,
 * and keeps it across scene loads. Static fields carry state from the static caller to the overlay
 * instance. isLoading prevents loading the scene twice before Start runs, and refreshUserInfo
 * makes the next Update fill in the version and user ID. Outside production, a text buffer
 * collects exception details that Update copies into the development panel. Dismiss clears the
 * buffer and restarts the app; Continue only clears it and closes the overlay.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Alsanor.DiamondDash.Services;
using Alsanor.DiamondDash.Foundation;

namespace Alsanor.DiamondDash
{
    public class ErrorOverlay : MonoBehaviour
    {
        public TextMeshProUGUI UserIDLabel;
        public TextMeshProUGUI VersionNumber;

        public Button DismissButton;
        public TextMeshProUGUI DismissButtonText;

        [Header("DEVELOPMENT-only")]
        public Text ExceptionLabel;
        public RectTransform ExceptionPanel;
        public Button ContinueButton;

        private string displayedText = string.Empty;

        private const int MAX_LENGTH = 10000;

        private static string lastExceptionText = string.Empty;

        /// <summary>
        /// Searches the loaded objects on every access instead of caching a reference.
        /// </summary>
        public static ErrorOverlay Instance
        {
            get
            {
                return FindObjectOfType<ErrorOverlay>();
            }
        }

        private static bool isLoading;

        private static bool refreshUserInfo;

        public static void ShowException(SBParsedException ex)
        {
            var instance = Instance;

            string exceptionText = ex.errorClass + "\n\n" + ex.errorMessage + "\n\n" + ex.stackTrace;

            // isLoading stays true from here until the new overlay's Start runs, so exceptions in
            // the frames between don't load a second copy.
            if (!instance && !isLoading)
            {
                SceneManager.LoadScene("ErrorOverlay", LoadSceneMode.Additive);
                isLoading = true;
            }

            refreshUserInfo = true;

            if (SbsEnvironment.Env != SbsEnvironment.Type.PRODUCTION)
            {
                PushExceptionText(exceptionText);
            }
        }

        private static void PushExceptionText(string text)
        {
            // Each exception is appended with a separator, so several can pile up before the
            // overlay shows them.
            lastExceptionText += text + "\n\n\n    =-=-=-=-=-=    \n\n\n";
        }

        private void Awake()
        {
            DontDestroyOnLoad(gameObject);

            if (SbsEnvironment.Env == SbsEnvironment.Type.PRODUCTION)
            {
                ExceptionPanel.gameObject.SetActive(false);
                ContinueButton.gameObject.SetActive(false);
            }
        }

        private void Start()
        {
            isLoading = false;
            DismissButtonText.text = L.Format("button_restart");
            DismissButton.onClick.AddListener(Dismiss);
            ContinueButton.onClick.AddListener(Continue);
            displayedText = string.Empty;
        }

        private void Update()
        {
            if (SbsEnvironment.Env != SbsEnvironment.Type.PRODUCTION)
            {
                UpdateExceptionText();
            }

            if (refreshUserInfo)
            {
                ShowVersionAndID();
                refreshUserInfo = false;
            }
        }

        private void ShowVersionAndID()
        {
            // Each label is filled in its own try block, so a failed version load still lets the
            // user ID show, and any failure leaves that label empty.
            try
            {
                Versioning.Version ver = Versioning.Version.Load();
                VersionNumber.text = "Version: " + ver;
            }
            catch
            {
                VersionNumber.text = string.Empty;
            }

            try
            {
                UserIDLabel.text = "UserId: " + Alsanor.Services.SBS.Authentication.GetUserContext().user_id;
            }
            catch
            {
                UserIDLabel.text = string.Empty;
            }
        }

        private void UpdateExceptionText()
        {
            // Truncation keeps the first 10000 characters, so text from later exceptions past that
            // point is dropped.
            if (lastExceptionText.Length > MAX_LENGTH)
            {
                lastExceptionText = lastExceptionText.Substring(0, MAX_LENGTH);
            }

            if (displayedText != lastExceptionText)
            {
                ExceptionLabel.text = lastExceptionText;
                displayedText = lastExceptionText;
            }
        }

        private void Dismiss()
        {
            lastExceptionText = string.Empty;
            Destroy(gameObject);
            ApplicationRestarter.Run();
        }

        private void Continue()
        {
            lastExceptionText = string.Empty;
            Destroy(gameObject);
        }
    }
}
