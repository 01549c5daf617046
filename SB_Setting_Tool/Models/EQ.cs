/*
 * Defines a fixed set of equalizer modes, each pairing a display name with a numeric value. The
 * modes are exposed as static read-only instances, so callers pick a mode by field instead of by
 * raw number or text.
 */
namespace SB_Setting_Tool.Models
{
    public class EQ
    {
        private const string EqualizerModeNameOff = "オフ";
        private const string EqualizerModeNameBalance = "バランス";
        private const string EqualizerModeNameBass = "低音ブースト";
        private const string EqualizerModeNameSmallSpeaker = "スモールスピーカー";
        private const string EqualizerModeNameExp01 = "EXP01";
        

        /// <summary>
        /// Immutable pair of label and code; both fields are readonly and are set only through this
        /// constructor.
        /// </summary>
        public struct EqualizerMode
        {
            public readonly string name;
            public readonly ushort val;
            public EqualizerMode(string Name, ushort Val)
            {
                name = Name;
                val = Val;
            }
        }

        /// <summary>
        /// Codes run from 0 to 4 in the same order as the name constants above, one code per mode.
        /// </summary>
        private const ushort EqualizerModeValueOff = 0;
        private const ushort EqualizerModeValueBalance = 1;
        private const ushort EqualizerModeValueBass = 2;
        private const ushort EqualizerModeValueSmallSpeaker = 3;
        private const ushort EqualizerModeValueExp01 = 4;

        /// <summary>
        /// Each instance joins the name and value constants that share a suffix, so EQ_Bass carries
        /// value 2 and EQ_EXP01 carries value 4.
        /// </summary>
        public static readonly EqualizerMode EQ_Off = new EqualizerMode(EqualizerModeNameOff, EqualizerModeValueOff);
        public static readonly EqualizerMode EQ_Balance = new EqualizerMode(EqualizerModeNameBalance, EqualizerModeValueBalance);
        public static readonly EqualizerMode EQ_Bass = new EqualizerMode(EqualizerModeNameBass, EqualizerModeValueBass);
        public static readonly EqualizerMode EQ_SmallSpeaker = new EqualizerMode(EqualizerModeNameSmallSpeaker, EqualizerModeValueSmallSpeaker);
        public static readonly EqualizerMode EQ_EXP01 = new EqualizerMode(EqualizerModeNameExp01, EqualizerModeValueExp01);
    }
}
