using System;
using Alsanor.DiamondDash.Utils;
using Alsanor.Coroutines;
using static Alsanor.Services.SBS;
using Alsanor.Services.Authentication;

namespace Alsanor.DiamondDash.Services
{
    public static class SbsService
    {
        private static Action<Boolean> requestSuccess;
        private static Action<Exception> requestFailure;
        public static void Authenticate()
        {
            WooDebug.Log("authenticating with SBS");

            Alsanor.Coroutines.Coroutines.Start(Authentication.Authenticate(22).ContinueWith(result =>
            {
                UserContext user_context = Authentication.GetUserContext();
                string result_str = string.Format("SBS authentication succeeded with user id: {0}", user_context.user_id);
                WooDebug.Log(result_str);

                ErrorService.Instance.UpdateSbsInfo(user_context.device_id, user_context.user_id);

#if USE_ALSANOR_EA
                Alsanor.Tracking.Tracking.sbsUserId = user_context.user_id;
#endif

            }).Catch(error =>
            {
                WooDebug.Log(string.Format("SBS authentication failed: {0}", error));
            }));

        }
    }
}
