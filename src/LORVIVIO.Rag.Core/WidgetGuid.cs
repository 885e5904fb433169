namespace LORVIVIO.Rag.Core
{
    /// <summary>
    /// Four characters packed into a uint, first character in the highest byte, that name a
    /// widget type on the wire.
    /// </summary>
    public struct WidgetGuid
    {
        private readonly uint _value;

        public WidgetGuid(char first, char second, char third, char fourth)
        {
            _value = ((uint)(byte)first << 24) | ((uint)(byte)second << 16) | ((uint)(byte)third << 8) | (byte)fourth;
        }

        private WidgetGuid(uint value)
        {
            _value = value;
        }

        public uint ToInteger()
        {
            return _value;
        }

        public override string ToString()
        {
            return new string(new[] { (char)(byte)(_value >> 24), (char)(byte)(_value >> 16), (char)(byte)(_value >> 8), (char)(byte)_value });
        }

        public static explicit operator WidgetGuid(uint value)
        {
            return new WidgetGuid(value);
        }
    }
}
