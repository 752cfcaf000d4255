/*
 * Keeps UI-facing copies of player values that lag behind the real ones until the UI asks them to
 * catch up. Each ViewModelDelta records the newest value the player model signals, but exposes and
 * dispatches it only when Update is called, so an animation such as an EffectManager flight can
 * reveal the change when it chooses. Initialize must run after injection and before the deltas are
 * used, since it builds them and subscribes to the player's signals.
 */
using System;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.Foundation.Signals;
using Alsanor.DiamondDash.GameResources;
using Alsanor.DiamondDash.MainPlayer;

namespace Alsanor.DiamondDash
{
    /// <summary>
    /// Value is the shown value; the pending value arrives through the remote signal.
    /// </summary>
    public class ViewModelDelta<T> where T : struct, IConvertible
    {
        private T _oldValue;
        private T _futureValue;

        public T Value { get { return _oldValue; } }
        public Signal<T,T> ChangedSignal { get; private set; }

        public ViewModelDelta( T value, Signal<T, T> remoteSignal )
        {
            ChangedSignal = new Signal<T, T>();
            _futureValue = _oldValue = value;
            remoteSignal.AddListener( OnRemoteUpdate );
        }

        /// <summary>
        /// Does nothing when no change is pending. Animated mode dispatches before Value moves, so
        /// listeners get the old and new values; non-animated mode moves Value first and dispatches
        /// the new value twice. For example, with 100 shown and 120 pending, animated sends
        /// (100,120) and non-animated sends (120,120).
        /// </summary>
        public void Update( bool animated = true )
        {
            if( _oldValue.Equals( _futureValue ) ) return;

            if( animated )
            {
                ChangedSignal.Dispatch( _oldValue, _futureValue );
                _oldValue = _futureValue;
            }
            else
            {
                _oldValue = _futureValue;
                ChangedSignal.Dispatch( _oldValue, _futureValue );
            }
        }
        
        /// <summary>
        /// Only the target is kept, so several remote updates in a row collapse into the last one.
        /// </summary>
        void OnRemoteUpdate ( T from, T to )
        {
            _futureValue = to;
        }
    }

    public class ViewModelController
    {
        public ViewModelDelta<int> Level { get; private set; }
        public ViewModelDelta<long> Experience { get; private set; }
        public ViewModelDelta<int> Gold { get; private set; }
        public ViewModelDelta<int> Coins { get; private set; }
        public ViewModelDelta<int> Lives { get; private set; }
        
        /// <summary>
        /// Raised by the player's level-up signal and writable by callers; nothing in this class
        /// clears it.
        /// </summary>
        public bool LevelUpAvailable { get; set; }

        [Inject]
        IMainPlayer _mainPlayer = null;

        public void Initialize()
        {
            Level = new ViewModelDelta<int>( _mainPlayer.Level, _mainPlayer.LevelChangedSignal );
            Experience = new ViewModelDelta<long>( _mainPlayer.Experience, _mainPlayer.ExperienceChangedSignal );
            Gold = new ViewModelDelta<int>( _mainPlayer.Gold.Amount, _mainPlayer.Gold.AmountChanged );
            Coins = new ViewModelDelta<int>( _mainPlayer.Coins.Amount, _mainPlayer.Coins.AmountChanged );

            _mainPlayer.LevelUpSignal.AddListener( OnLevelUp );
        }

        public void UpdateAll( bool animated )
        {
            Level.Update( animated );
            Experience.Update( animated );
            Gold.Update( animated );
            Coins.Update( animated );
        }

        /// <summary>
        /// Only Xp, Gold and Coins are handled, and each is updated with animation; other types do
        /// nothing.
        /// </summary>
        public void Update ( ResourceType type )
        {
            switch ( type )
            {
                case ResourceType.Xp:
                Experience.Update();
                break;

                case ResourceType.Gold:
                Gold.Update();
                break;

                case ResourceType.Coins:
                Coins.Update();
                break;
            }
        }

        /// <summary>
        /// Gold returns Gold; every other type, including Xp, returns Coins.
        /// </summary>
        public ViewModelDelta<int> GetViewModelDelta ( ResourceType type )
        {
            switch ( type )
            {
                case ResourceType.Gold:
                return Gold;

                default:
                return Coins;
            }
        }

        void OnLevelUp ( int newLevel )
        {
            LevelUpAvailable = true;
        }
    }
}
