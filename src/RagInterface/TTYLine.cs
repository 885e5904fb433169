/*
 * Parses one line of console output into its text, severity, channel name and display colors, all
 * worked out once in the constructor and then exposed read-only. The constructor strips a trailing
 * ANSI reset code and lets GetTextColors strip one leading ANSI color code and set the colors. It
 * then detects the severity from a leading prefix or an embedded marker. Finally it reads a
 * bracketed channel name, which may override the foreground color. The static code strings and
 * lookup tables are shared by every instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace RagInterface
{
    /// <summary>
    /// Summary description for TTYLine.
    /// </summary>
    public class TTYLine
    {
        #region enums
        /// <summary>
        /// The different types of logging levels available.
        /// </summary>
        public enum Severity
        {
            /// <summary>
            /// The order matters: SeverityPrefix, SeverityText and SeverityForeColor are indexed by
            /// these values. The constructor's Display comparison also relies on Display and the
            /// debug levels sorting after the error levels.
            /// </summary>
            FatalError,
            Error,
            Warning,
            Display,
            Debug1,
            Debug2,
            Debug3
        };
        #endregion // enums

        #region Constants
        /// <summary>
        /// The severity texts here are placed into SeverityPrefix, and their position there gives
        /// the Severity they stand for.
        /// </summary>
        static string sm_textWarningPrefix = "Warning: ";
        static string sm_textErrorPrefix = "Error: ";
        static string sm_textQuitPrefix = "Fatal Error: ";
        static string sm_textDebug1Prefix = "Debug1: ";
        static string sm_textDebug2Prefix = "Debug2: ";
        static string sm_textDebug3Prefix = "Debug3: ";
        static string sm_textScriptPrefix = "[Script] ";

        //values copied from the ostm.pipe
        static string sm_textColorCodePrefix = Convert.ToChar( 27 ).ToString();
        /// <summary>
        /// Each code is ESC followed by an ANSI SGR sequence. The reset code is 4 characters long
        /// and each single color code is 5, which is why GetTextColors looks at the first 5
        /// characters.
        /// </summary>
        static string sm_textNormalCode = sm_textColorCodePrefix + "[0m";
        static string sm_textRedCode = sm_textColorCodePrefix + "[31m";
        static string sm_textYellowCode = sm_textColorCodePrefix + "[33m";
        static string sm_textBlueCode = sm_textColorCodePrefix + "[34m";
        static string sm_textOrangeCode = sm_textColorCodePrefix + "[37m";

        // The following attributes take colors into account. Used for only detecting the prefix removal.
        static string sm_textColorizedWarningPrefix = sm_textYellowCode + sm_textWarningPrefix;
        static string sm_textColorizedErrorPrefix = sm_textRedCode + sm_textErrorPrefix;
        static string sm_textColorizedQuitPrefix = sm_textRedCode + sm_textQuitPrefix;
        static string sm_textColorizedDebug1Prefix = sm_textBlueCode + sm_textDebug1Prefix;
        static string sm_textColorizedDebug2Prefix = sm_textBlueCode + sm_textDebug2Prefix;
        static string sm_textColorizedDebug3Prefix = sm_textBlueCode + sm_textDebug3Prefix;
        static string sm_textColorizedScriptPrefix = sm_textOrangeCode + sm_textScriptPrefix;

        static int sm_textColorizedWarningPrefixLength = sm_textColorizedWarningPrefix.Length;
        static int sm_textColorizedErrorPrefixLength = sm_textColorizedErrorPrefix.Length;
        static int sm_textColorizedQuitPrefixLength = sm_textColorizedQuitPrefix.Length;
        static int sm_textColorizedDebug1PrefixLength = sm_textColorizedDebug1Prefix.Length;
        static int sm_textColorizedDebug2PrefixLength = sm_textColorizedDebug2Prefix.Length;
        static int sm_textColorizedDebug3PrefixLength = sm_textColorizedDebug3Prefix.Length;
        static int sm_textColorizedScriptPrefixLength = sm_textColorizedScriptPrefix.Length;

        /// <summary>
        /// Static initializers run in textual order, so these tables must stay below the code
        /// strings they read. If they were moved above them, those fields would still be null when
        /// the tables are built.
        /// </summary>
        static Dictionary<string, Color> sm_foreColorCodes = BuildForeColorCodeDictionary();
        static Dictionary<string, Color> sm_backColorCodes = BuildBackColorCodeDictionary();
        static Dictionary<string, Color> sm_channelColors = BuildChannelColorsDictionary();
        #endregion // Constants

        #region Members
        /// <summary>
        /// The prefixes that are added before every message depending on what their severity is.
        /// </summary>
        public static string[] SeverityPrefix = new string[] 
	    {
		    sm_textQuitPrefix, 
		    sm_textErrorPrefix, 
		    sm_textWarningPrefix, 
		    "",
		    sm_textDebug1Prefix, 
		    sm_textDebug2Prefix, 
		    sm_textDebug3Prefix 
	    };

        /// <summary>
        /// The default text foregound colours for the prefixes.
        /// </summary>
        public static Color[] SeverityForeColor = new Color[]
        {
            System.Windows.Media.Colors.Red,
            System.Windows.Media.Colors.Red,
            System.Windows.Media.Colors.Goldenrod,
            SystemColors.WindowTextColor,
            System.Windows.Media.Colors.Blue,
            System.Windows.Media.Colors.Blue,
            System.Windows.Media.Colors.Blue
        };
        #endregion // Members

        #region Properties
        /// <summary>
        /// The default colours used for the channels.
        /// </summary>
        public static Dictionary<string, Color> ChannelColors
        {
            // Returns the shared dictionary itself, so an entry added by a caller colors that
            // channel for every line parsed afterwards.
            get { return sm_channelColors; }
        }
        #endregion // Properties

        #region Member Data
        private string m_text = string.Empty;
        private Severity m_severity = Severity.Display;
        private string m_channelName = string.Empty;
        /// <summary>
        /// These defaults stay unless a leading color code or a matching channel replaces them.
        /// </summary>
        private Color m_foreColor = SystemColors.WindowTextColor;
        private Color m_backColor = SystemColors.WindowColor;
        #endregion

        public TTYLine(string text)
        {
            // A colored line ends with the reset code plus a newline. Both are removed and a plain
            // newline is put back, so the text keeps its line break without the trailing code. A
            // null text throws here.
            if (text.EndsWith(ColorPostfixCode))
            {
                m_text = text.Remove(text.LastIndexOf(ColorPostfixCode), ColorPostfixCode.Length);
                m_text += "\n";
            }
            else
            {
                m_text = text;
            }

            // Only one leading code is consumed, so a line starting with two codes keeps the
            // second in its text.
            if (m_text.StartsWith(ColorCodeCharacter, StringComparison.Ordinal))
            {
                // get the foreground and/or background color if specified
                m_text = GetTextColors(m_text, ref m_foreColor, ref m_backColor);
            }

            // Starts as the whole text so the channel search still runs when no severity is found.
            string noPrefixText = m_text;
            m_severity = Severity.Display;
            // The first match in index order wins, so FatalError is checked before Error and so
            // on. Display's empty entries are skipped, so a line matching nothing stays Display.
            for (int index = 0; (index < SeverityPrefix.Length); index++)
            {
                // this text is assumed to have a specific severity prefix e.g. "Error"
                if ((SeverityPrefix[index].Length > 0) && m_text.StartsWith(SeverityPrefix[index], StringComparison.Ordinal))
                {
                    m_severity = (Severity)index;
                    // Only noPrefixText loses the prefix; Text still starts with it.
                    noPrefixText = m_text.Remove(0, SeverityPrefix[index].Length);
                    break;
                }
                // this could be a script message where the specific severity is embedded in the
                // string e.g. "[WARNING] Named door isnt a door"
                else if (SeverityText[index].Length > 0)
                {
                    // The marker may sit anywhere in the line. For 'x(12): Warning : [Script] bad'
                    // the marker starts at 4 and is 13 long, so noPrefixText becomes '[Script]
                    // bad' and the severity is Warning.
                    int channelEndIndex = m_text.IndexOf(SeverityText[index], StringComparison.Ordinal);
                    if (channelEndIndex != -1)
                    {
                        m_severity = (Severity)index;
                        noPrefixText = m_text.Remove(0, channelEndIndex + SeverityText[index].Length);
                        break;
                    }
                }
            }

            // Parse the channel name if it exists and color it if it has a custom entry.
            int channelTagIndex = noPrefixText.IndexOf('[');
            // A channel tag must open within the first 17 characters, and its ']' must be followed
            // by a space. So '[Script] bad' yields 'Script', while '[Script]' at the very end of
            // the text yields no channel.
            if ((channelTagIndex != -1) && (channelTagIndex <= 16))
            {
                int channelTagCloseIndex = noPrefixText.IndexOf(']', channelTagIndex);
                if ((channelTagCloseIndex != -1) && (channelTagCloseIndex < (noPrefixText.Length - 1)) && (noPrefixText[channelTagCloseIndex + 1] == ' '))
                {
                    int start = channelTagIndex + 1;
                    int length = channelTagCloseIndex - start;
                    m_channelName = noPrefixText.Substring(start, length);

                    Color channelColor;
                    // Only Display and debug lines take the channel color. The Warning example
                    // above therefore keeps its colors, while '[Script] hi' with no severity turns
                    // Chocolate on the default background.
                    if ((m_severity >= Severity.Display) && ChannelColors.TryGetValue(m_channelName, out channelColor))
                    {
                        m_foreColor = channelColor;
                        m_backColor = SystemColors.WindowColor;
                    }
                }
            }
        }

        private string GetTextColors(string text, ref Color foreColor, ref Color backColor)
        {
            // Looks at up to 5 characters, the length of a single color code; shorter text is used
            // whole.
            string subText = text.Substring(0, text.Length < 5 ? text.Length : 5);
            // The reset code leaves both colors at their defaults and is simply removed.
            if (subText.StartsWith(sm_textNormalCode, StringComparison.Ordinal))
            {
                return text.Remove(0, sm_textNormalCode.Length);
            }

            Color color;
            // Foreground codes are tried before background ones, and only the first match is
            // removed.
            if (sm_foreColorCodes.TryGetValue(subText, out color))
            {
                foreColor = color;
                return text.Remove(0, subText.Length);
            }

            if (sm_backColorCodes.TryGetValue(subText, out color))
            {
                backColor = color;
                return text.Remove(0, subText.Length);
            }

            // Combined codes of 10 characters, a background code followed by the black-text code,
            // can only match here. Only backColor is set from them, and foreColor keeps its value.
            if (text.Length >= 10)
            {
                subText = text.Substring(0, 10);
                if (sm_backColorCodes.TryGetValue(subText, out color))
                {
                    backColor = color;
                    return text.Remove(0, subText.Length);
                }
            }

            return text;
        }

        private static Dictionary<string, Color> BuildForeColorCodeDictionary()
        {
            Dictionary<string, Color> codes = new Dictionary<string, Color>();
            codes.Add(sm_textColorCodePrefix + "[30m", System.Windows.Media.Colors.Black);
            codes.Add(sm_textRedCode, System.Windows.Media.Colors.Red);
            codes.Add(sm_textColorCodePrefix + "[32m", System.Windows.Media.Colors.Green);
            codes.Add(sm_textYellowCode, System.Windows.Media.Colors.Goldenrod);
            codes.Add(sm_textColorCodePrefix + "[34m", System.Windows.Media.Colors.Blue);
            codes.Add(sm_textColorCodePrefix + "[35m", System.Windows.Media.Colors.Purple);
            codes.Add(sm_textColorCodePrefix + "[36m", System.Windows.Media.Colors.Cyan);
            codes.Add(sm_textOrangeCode, System.Windows.Media.Colors.Chocolate);
            return codes;
        }

        private static Dictionary<string, Color> BuildBackColorCodeDictionary()
        {
            Dictionary<string, Color> codes = new Dictionary<string, Color>();
            codes.Add(sm_textColorCodePrefix + "[41m", System.Windows.Media.Colors.Red);
            // These two 10-character keys are reached only by the 10-character lookup in
            // GetTextColors.
            codes.Add(sm_textColorCodePrefix + "[42m" + sm_textColorCodePrefix + "[30m", System.Windows.Media.Colors.Green);
            codes.Add(sm_textColorCodePrefix + "[43m" + sm_textColorCodePrefix + "[30m", System.Windows.Media.Colors.Goldenrod);
            codes.Add(sm_textColorCodePrefix + "[44m", System.Windows.Media.Colors.Blue);
            codes.Add(sm_textColorCodePrefix + "[45m", System.Windows.Media.Colors.Purple);
            codes.Add(sm_textColorCodePrefix + "[46m", System.Windows.Media.Colors.Cyan);
            return codes;
        }

        private static Dictionary<string, Color> BuildChannelColorsDictionary()
        {
            Dictionary<string, Color> channelColors = new Dictionary<string, Color>();
            // Looked up by the exact text between the brackets, so 'script' in lower case gets no
            // color.
            channelColors.Add("Script", System.Windows.Media.Colors.Chocolate);
            return channelColors;
        }
        
        /// <summary>
        /// The different severities of messages we have.
        /// </summary>
        public static string[] SeverityText = new string[] 
	    {
		    "): Fatal Error : ", 
		    "): Error : ", 
		    "): Warning : ", 
		    "", 
		    "): Debug1 : ", 
		    "): Debug2 : ", 
		    "): Debug3 : " 
	    };

        /// <summary>
        /// The postfix character code sent with a colored message by the game
        /// </summary>
        public static string ColorPostfixCode = sm_textNormalCode + "\n";

        /// <summary>
        /// The prefix character code sent with a colored message by the game
        /// </summary>
        public static string ColorCodeCharacter = sm_textColorCodePrefix;

        /// <summary>
        /// Includes any severity prefix but not the stripped color codes.
        /// </summary>
        public string Text
        {
            get { return m_text; }
        }

        public Severity TextSeverity
        {
            get { return m_severity; }
        }

        /// <summary>
        /// Empty when no channel tag was found.
        /// </summary>
        public string ChannelName
        {
            get { return m_channelName; }
        }

        public Color ForeColor
        {
            get { return m_foreColor; }
        }

        public Color BackColor
        {
            get { return m_backColor; }
        }
    }
}
