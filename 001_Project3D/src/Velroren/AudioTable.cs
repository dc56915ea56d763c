/*
 * Pairs an audio name with a flag, and holds shared channel numbers and flag constants.
 */
namespace Velroren
{
    public class AudioTable
    {
        public string name;
        public int flg;
        public AudioTable(string _name, int _flg)
        {
            name = _name;
            flg = _flg;
        }

        public static readonly int CH_BGM = 0;
        public static readonly int CH_SE = 1;
        public static readonly int CH_SE_MAX = 3;
        /// <summary>
        /// Static readonly fields initialize in text order, so CH_SE and CH_SE_MAX are already set
        /// here: 1 + 3 = 4.
        /// </summary>
        public static readonly int CH_ZIN = CH_SE + CH_SE_MAX;
        public static readonly int AFLG_NULL = 0;
        public static readonly int AFLG_SE = 1;
        public static readonly int AFLG_BGM = 2;
        public static readonly int AFLG_VOI = 3;
    }
}
