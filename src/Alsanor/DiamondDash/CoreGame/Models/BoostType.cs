/*
 * Describes a boost as a base kind plus an optional empowered variant, and builds, compares and
 * looks up such values. Instances come only from the static factories, since the constructor is
 * private and both properties have private setters, so a value does not change once built.
 * BuildBoostType picks the empowered variant of a base boost when the matching regular event is
 * active and the plain one otherwise. Equals, the == operator and ContainsBoost share one rule:
 * the same base, and either the same empowered value or no empowered value on both sides.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Alsanor.DiamondDash.RegularEvents;
using Alsanor.DiamondDash.RegularEvents.Enum;
using Alsanor.DiamondDash.Utils;

namespace Alsanor.DiamondDash.CoreGame.Models
{
    public class BoostType
    {
        private BoostType ()
        {
        }

        /// <summary>
        /// Json.NET reads and writes every value of this enum through JsonEnumStringConverter.
        /// </summary>
        [JsonConverter( typeof( JsonEnumStringConverter ) )]
        public enum BaseType
        {
            MysticBomb,
            TimeBonus,
            ColorSplash,
            BlackHole,
            SuperCube,
            Lucky
        }

        /// <summary>
        /// The factories pair these with one base each: MightySplash with ColorSplash, both black
        /// hole variants with BlackHole, FlowerCube with SuperCube.
        /// </summary>
        public enum EmpoweredStateType
        {
            //ColorSplash
            MightySplash,
            //BlackHole
            BlackHoleBinary,
            BlackHoleSuperNova,
            //SuperCube
            FlowerCube,
        }

        public BaseType Base { get; private set; }

        /// <summary>
        /// Null for a plain boost; only the empowered factories set it.
        /// </summary>
        public EmpoweredStateType? EmpoweredType { get; private set; }

        public override string ToString ()
        {
            // A null EmpoweredType concatenates as an empty string, so a plain boost prints as
            // just its base, e.g. BlackHole, while an empowered one runs both names together, e.g.
            // BlackHoleBlackHoleBinary.
            return Base.ToString() + EmpoweredType;
        }

        public override bool Equals ( object obj )
        {
            if( obj == null )
            {
                return false;
            }

            var boostType = obj as BoostType;

            // The HasValue check is needed besides GetValueOrDefault: a null variant defaults to
            // MightySplash (value 0), so without it a plain ColorSplash would equal MightySplash.
            return boostType != null &&
                   Base == boostType.Base &&
                   EmpoweredType.GetValueOrDefault() == boostType.EmpoweredType.GetValueOrDefault() &&
                   EmpoweredType.HasValue == boostType.EmpoweredType.HasValue;
        }

        /// <summary>
        /// Same rule as the object overload; the cast to object makes the null test a reference
        /// check instead of a call into the overloaded ==.
        /// </summary>
        public bool Equals ( BoostType other )
        {
            return ( object )other != null &&
                   Base == other.Base &&
                   EmpoweredType.GetValueOrDefault() == other.EmpoweredType.GetValueOrDefault() &&
                   EmpoweredType.HasValue == other.EmpoweredType.HasValue;
        }

        public override int GetHashCode ()
        {
            // Worked: BlackHoleSuperNova is BlackHole (3) with variant 2, giving -30 ^ 200; a
            // plain BlackHole gives -30 ^ 0 = -30. Boosts that Equals treats as equal get the same
            // hash, since both parts come from the compared fields.
            var hash = ( int )Base * -10;

            var empoweredPart = EmpoweredType.HasValue ? ( int )EmpoweredType.Value * 100 : 0;

            return hash ^ empoweredPart;
        }

        public static bool operator == ( BoostType a, BoostType b )
        {
            // Covers the same instance and both operands being null.
            if( ReferenceEquals( a, b ) )
            {
                return true;
            }

            // The casts keep these null tests from recursing into this operator.
            if( ( ( object )a == null ) || ( ( object )b == null ) )
            {
                return false;
            }

            return a.Base == b.Base &&
                   a.EmpoweredType.GetValueOrDefault() == b.EmpoweredType.GetValueOrDefault() &&
                   a.EmpoweredType.HasValue == b.EmpoweredType.HasValue;
        }

        public static bool operator != ( BoostType a, BoostType b )
        {
            return !( a == b );
        }

        /// <summary>
        /// Each factory call returns a new instance, so comparisons go through the field-based
        /// equality rather than reference identity.
        /// </summary>
        public static BoostType MysticBomb ()
        {
            return new BoostType { Base = BaseType.MysticBomb };
        }

        public static BoostType TimeBonus ()
        {
            return new BoostType { Base = BaseType.TimeBonus };
        }

        public static BoostType ColorSplash ()
        {
            return new BoostType { Base = BaseType.ColorSplash };
        }

        public static BoostType MightySplash ()
        {
            return new BoostType { Base = BaseType.ColorSplash, EmpoweredType = EmpoweredStateType.MightySplash };
        }

        public static BoostType BlackHole ()
        {
            return new BoostType { Base = BaseType.BlackHole };
        }

        public static BoostType BlackHoleBinary ()
        {
            return new BoostType { Base = BaseType.BlackHole, EmpoweredType = EmpoweredStateType.BlackHoleBinary };
        }

        public static BoostType BlackHoleSuperNova ()
        {
            return new BoostType { Base = BaseType.BlackHole, EmpoweredType = EmpoweredStateType.BlackHoleSuperNova };
        }

        public static BoostType SuperCube ()
        {
            return new BoostType { Base = BaseType.SuperCube };
        }

        public static BoostType SuperCubeFlower ()
        {
            return new BoostType { Base = BaseType.SuperCube, EmpoweredType = EmpoweredStateType.FlowerCube };
        }

        public static BoostType Lucky()
        {
            return new BoostType { Base = BaseType.Lucky };
        }

        /// <summary>
        /// Maps a base kind to the boost to use now, checking active regular events for the
        /// empowered variants. regularEvents must be non-null for ColorSplash, BlackHole and
        /// SuperCube; MysticBomb and TimeBonus do not touch it.
        /// </summary>
        public static BoostType BuildBoostType ( BaseType baseBoostType, IRegularEventsModel regularEvents )
        {
            switch( baseBoostType )
            {
                case BaseType.MysticBomb:
                    return MysticBomb();
                case BaseType.TimeBonus:
                    return TimeBonus();
                case BaseType.ColorSplash:
                    return regularEvents.IsEventActive( RegularEventType.EmpoweredColor ) ? MightySplash() : ColorSplash();
                case BaseType.BlackHole:
                    // Binary is checked first, so when both black hole events are active the
                    // binary variant wins.
                    if( regularEvents.IsEventActive( RegularEventType.EmpoweredHoleBinary ) )
                    {
                        return BlackHoleBinary();
                    }
                    if( regularEvents.IsEventActive( RegularEventType.EmpoweredHoleSuperNova ) )
                    {
                        return BlackHoleSuperNova();
                    }

                    return BlackHole();
                case BaseType.SuperCube:
                    return regularEvents.IsEventActive( RegularEventType.EmpoweredCube ) ? SuperCubeFlower() : SuperCube();
                // Lucky has no case and lands here, so it throws as well.
                default:
                    throw new System.ArgumentException( "baseBoostType" );
            }
        }

        public static List<BoostType> BuildEmptyBoosts ()
        {
            return new List<BoostType>();
        }

        /// <summary>
        /// Returns the five plain boosts in enum order, with no empowered variant whatever events
        /// are active.
        /// </summary>
        public static List<BoostType> BuildBaseBoosts ()
        {
            // Lucky is not added on purpose
            return new List<BoostType> { MysticBomb(), TimeBonus(), ColorSplash(), BlackHole(), SuperCube() };
        }

        /// <summary>
        /// Same match rule as Equals, written inline; a null list or null boost returns false
        /// instead of throwing.
        /// </summary>
        public static bool ContainsBoost ( List<BoostType> boosts, BoostType boostType )
        {
            if( boosts == null || boostType == null )
            {
                return false;
            }

            return boosts.Find( boost => boost.Base == boostType.Base &&
                                         boost.EmpoweredType.GetValueOrDefault() == boostType.EmpoweredType.GetValueOrDefault() &&
                                         boost.EmpoweredType.HasValue == boostType.EmpoweredType.HasValue ) != null;
        }

        /// <summary>
        /// Matches on base alone, so an empowered entry counts, e.g. a list holding MightySplash
        /// contains ColorSplash.
        /// </summary>
        public static bool ContainsBaseBoost ( List<BoostType> boosts, BaseType boostBaseType )
        {
            if( boosts == null )
            {
                return false;
            }

            return boosts.Find( boost => boost.Base == boostBaseType ) != null;
        }
    }
}
