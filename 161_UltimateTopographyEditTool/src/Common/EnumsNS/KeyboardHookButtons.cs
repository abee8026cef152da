/*
 * Key codes matching Windows virtual-key codes, so a hooked key's integer casts straight to a
 * member. Digits are 48–57 and the Ad members cover the keypad (96–105, 107, 109). Arrows are
 * 37–40 and Minus is 189. Undefined (0) matches no key.
 */
namespace UltimateTopographyEditTool.Common.EnumsNS
{
    internal enum KeyboardHookButtons
    {
        Enter = 13,
        Delete = 46,
        Zero = 48,
        One = 49,
        Two = 50,
        Three = 51,
        Four = 52,
        Five = 53,
        Six = 54,
        Seven = 55,
        Eight = 56,
        Nine = 57,
        ZeroAd = 96,
        OneAd = 97,
        TwoAd = 98,
        ThreeAd = 99,
        FourAd = 100,
        FiveAd = 101,
        SixAd = 102,
        SevenAd = 103,
        EightAd = 104,
        NineAd = 105,
        Esc = 27,
        Minus = 189,
        MinusAd = 109,
        PlusAd = 107,
        LeftArrow = 37,
        UpArrow = 38,
        RightArrow = 39,
        DownArrow = 40,
        Undefined = 0,
        Tab = 9
    }
}
