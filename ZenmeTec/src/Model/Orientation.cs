/*
 * Models one of sixteen compass sectors, each 22.5° wide, numbered 0 for North and counting
 * clockwise to 15 for North North West. An instance comes from one of three routes. The number
 * constructor sets the name, the short form and the sector's centre bearing in Degrees.
 * ExtractOrientation takes a measured bearing, picks the sector whose range contains it, and keeps
 * the raw value in Angle. Invalid gives a marker instance. Equals compares only Name, Number and
 * ShortString, so instances from different routes can be equal while their Angle and Degrees
 * differ.
 */
using System;

namespace ZenmeTec.Model
{
    public class Orientation
    {
        /// <summary>
        /// Used by Invalid and ExtractOrientation. Instances built this way keep Degrees at 0
        /// because that property can only be set in the public constructor.
        /// </summary>
        private Orientation() { }

        /// <summary>
        /// Number is stored as given. For a value outside 0–15 no case matches, so Name and
        /// ShortString stay null and Degrees stays 0. Angle is never set on this route.
        /// </summary>
        public Orientation(int number)
        {
            Number = number;

            // Each case n sets Degrees to n × 22.5, which is the centre bearing of the sector. For
            // example, 6 gives 135, which is South East, and 15 gives 337.5, which is North North
            // West.
            switch (number)
            {
                case 0:
                    Name = "North";
                    ShortString = "N";
                    Degrees = 0;
                    break;
                case 1:
                    Name = "North North East";
                    ShortString = "NNE";
                    Degrees = 22.5;
                    break;
                case 2:
                    Name = "North East";
                    ShortString = "NE";
                    Degrees = 45;
                    break;
                case 3:
                    Name = "East North East";
                    ShortString = "ENE";
                    Degrees = 67.5;
                    break;
                case 4:
                    Name = "East";
                    ShortString = "E";
                    Degrees = 90;
                    break;
                case 5:
                    Name = "East South East";
                    ShortString = "ESE";
                    Degrees = 112.5;
                    break;
                case 6:
                    Name = "South East";
                    ShortString = "SE";
                    Degrees = 135;
                    break;
                case 7:
                    Name = "South South East";
                    ShortString = "SSE";
                    Degrees = 157.5;
                    break;
                case 8:
                    Name = "South";
                    ShortString = "S";
                    Degrees = 180;
                    break;
                case 9:
                    Name = "South South West";
                    ShortString = "SSW";
                    Degrees = 202.5;
                    break;
                case 10:
                    Name = "South West";
                    ShortString = "SW";
                    Degrees = 225;
                    break;
                case 11:
                    Name = "West South West";
                    ShortString = "WSW";
                    Degrees = 247.5;
                    break;
                case 12:
                    Name = "West";
                    ShortString = "W";
                    Degrees = 270;
                    break;
                case 13:
                    Name = "West North West";
                    ShortString = "WNW";
                    Degrees = 292.5;
                    break;
                case 14:
                    Name = "North West";
                    ShortString = "NW";
                    Degrees = 315;
                    break;
                case 15:
                    Name = "North North West";
                    ShortString = "NNW";
                    Degrees = 337.5;
                    break;

            }
        }
        /// <summary>
        /// These strings are read only by Invalid.
        /// </summary>
        static string INVALID_ORIENTATION = "Invalid";
        static string INVALID_ORIENTATION_SHORT_STRING = "Inv";

        public string Name { get; set; }
        public string ShortString { get; set; }
        /// <summary>
        /// Holds 0–15 for a real sector and 999 for the Invalid marker, which lies outside every
        /// sector.
        /// </summary>
        public int Number { get; set; }
        /// <summary>
        /// Get-only, so only the numbered constructor can give it a value other than 0.
        /// </summary>
        public double Degrees { get; }
        /// <summary>
        /// Holds the raw bearing passed to ExtractOrientation. It is NaN for Invalid and 0 for
        /// instances built from a number.
        /// </summary>
        public double Angle { get; set; }

        /// <summary>
        /// Returns a marker whose Name and ShortString come from the static strings, with Number
        /// 999 and Angle NaN. Because Equals compares name, number and short form, two Invalid
        /// instances are equal to each other.
        /// </summary>
        internal static Orientation Invalid()
        {
            return new Orientation()
            {
                Angle = double.NaN,
                Name = INVALID_ORIENTATION,
                Number = 999,
                ShortString = INVALID_ORIENTATION_SHORT_STRING
            };
        }

        /// <summary>
        /// Maps a bearing in degrees clockwise from North to its sector. Sector boundaries fall at
        /// 11.25 + 22.5k, and each lower bound is inclusive. For example, 100 lies in [78.75,
        /// 101.25), so the result is East with Number 4 and Angle 100. Degrees is left at 0.
        /// </summary>
        public static Orientation ExtractOrientation(double orientationAngle)
        {
            var orientation = new Orientation();
            orientation.Angle = orientationAngle;
            // North straddles the 0/360 wrap, so it needs three branches: exactly 0, [348.75, 360]
            // and (0, 11.25).
            if (orientationAngle == 0)
            {
                orientation.Name = "North";
                orientation.ShortString = "N";
                orientation.Number = 0;
            }
            else if (orientationAngle >= 348.75 && orientationAngle <= 360)
            {
                orientation.Name = "North";
                orientation.ShortString = "N";
                orientation.Number = 0;
            }
            else if (orientationAngle > 0 && orientationAngle < 11.25)
            {
                orientation.Name = "North";
                orientation.ShortString = "N";
                orientation.Number = 0;
            }
            else if (orientationAngle >= 11.25 && orientationAngle < 33.75)
            {
                orientation.Name = "North North East";
                orientation.ShortString = "NNE";
                orientation.Number = 1;
            }
            else if (orientationAngle >= 33.75 && orientationAngle < 56.25)
            {
                orientation.Name = "North East";
                orientation.ShortString = "NE";
                orientation.Number = 2;
            }
            else if (orientationAngle >= 56.25 && orientationAngle < 78.75)
            {
                orientation.Name = "East North East";
                orientation.ShortString = "ENE";
                orientation.Number = 3;
            }
            else if (orientationAngle >= 78.75 && orientationAngle < 101.25)
            {
                orientation.Name = "East";
                orientation.ShortString = "E";
                orientation.Number = 4;
            }
            else if (orientationAngle >= 101.25 && orientationAngle < 123.75)
            {
                orientation.Name = "East South East";
                orientation.ShortString = "ESE";
                orientation.Number = 5;
            }
            else if (orientationAngle >= 123.75 && orientationAngle < 146.25)
            {
                orientation.Name = "South East";
                orientation.ShortString = "SE";
                orientation.Number = 6;
            }
            else if (orientationAngle >= 146.25 && orientationAngle < 168.75)
            {
                orientation.Name = "South South East";
                orientation.ShortString = "SSE";
                orientation.Number = 7;
            }
            else if (orientationAngle >= 168.75 && orientationAngle < 191.25)
            {
                orientation.Name = "South";
                orientation.ShortString = "S";
                orientation.Number = 8;
            }
            else if (orientationAngle >= 191.25 && orientationAngle < 213.75)
            {
                orientation.Name = "South South West";
                orientation.ShortString = "SSW";
                orientation.Number = 9;
            }
            else if (orientationAngle >= 213.75 && orientationAngle < 236.25)
            {
                orientation.Name = "South West";
                orientation.ShortString = "SW";
                orientation.Number = 10;
            }
            else if (orientationAngle >= 236.25 && orientationAngle < 258.75)
            {
                orientation.Name = "West South West";
                orientation.ShortString = "WSW";
                orientation.Number = 11;
            }
            else if (orientationAngle >= 258.75 && orientationAngle < 281.25)
            {
                orientation.Name = "West";
                orientation.ShortString = "W";
                orientation.Number = 12;
            }
            else if (orientationAngle >= 281.25 && orientationAngle < 303.75)
            {
                orientation.Name = "West North West";
                orientation.ShortString = "WNW";
                orientation.Number = 13;
            }
            else if (orientationAngle >= 303.75 && orientationAngle < 326.25)
            {
                orientation.Name = "North West";
                orientation.ShortString = "NW";
                orientation.Number = 14;
            }
            else if (orientationAngle >= 326.25 && orientationAngle < 348.75)
            {
                orientation.Name = "North North West";
                orientation.ShortString = "NNW";
                orientation.Number = 15;
            }

            // A negative bearing, one above 360, or NaN matches no branch. The result then keeps
            // Angle but has null Name and ShortString and Number 0.
            return orientation;
        }

        /// <summary>
        /// For example, ExtractOrientation(100) equals new Orientation(4), because both have Name
        /// "East", Number 4 and ShortString "E".
        /// </summary>
        public override bool Equals(object obj)
        {
            var other = obj as Orientation;

            if (other != null)
            {
                if (this.Name == other.Name && this.Number == other.Number && this.ShortString == other.ShortString)
                    return true;
                else
                    return false;
            }
            else
            {
                // When obj is not an Orientation, or is null, this falls back to object equality,
                // which returns false here.
                return base.Equals(obj);
            }
        }
    }
}
