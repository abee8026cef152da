namespace PlantingAreaSchedule.Enums
{
    /// <summary>
    /// The shared parameters 1 to 100 that a schedule shows as one column per plant type of a mix
    /// (SharedParameterRegistry keys them by number: type i of a mix is parameter i + 1). They are
    /// the numbered plant-count parameters that the planting family manager creates and fills in the
    /// same order (106's SoftscapeParametersBL.GetDynamicCountParameterGUID).
    /// </summary>
    internal static class EnvPlantingAreaSharedParameterGuids
    {
        public static readonly string ComponentCode = CountParameter(1);
        public static readonly string PlantMixName = CountParameter(2);
        public static readonly string BotanicalName = CountParameter(3);
        public static readonly string CommonName = CountParameter(4);
        public static readonly string HeightStart = CountParameter(5);
        public static readonly string HeightEnd = CountParameter(6);
        public static readonly string SpacingStart = CountParameter(7);
        public static readonly string SpacingEnd = CountParameter(8);
        public static readonly string PlantType = CountParameter(9);
        public static readonly string Gradings = CountParameter(10);
        public static readonly string FormLiner = CountParameter(11);
        public static readonly string TrunksMin = CountParameter(12);
        public static readonly string TrunksMax = CountParameter(13);
        public static readonly string SpreadStart = CountParameter(14);
        public static readonly string SpreadEnd = CountParameter(15);
        public static readonly string RootStockStart = CountParameter(16);
        public static readonly string RootStockEnd = CountParameter(17);
        public static readonly string NumberSides = CountParameter(18);
        public static readonly string Variations = CountParameter(19);
        public static readonly string Mature = CountParameter(20);
        public static readonly string OutlineFill = CountParameter(21);
        public static readonly string OutlineColour = CountParameter(22);
        public static readonly string LineColours = CountParameter(23);
        public static readonly string MixPattern = CountParameter(24);
        public static readonly string KeyPlan = CountParameter(25);
        public static readonly string ThumbNailFamily = CountParameter(26);
        public static readonly string ThumbnailType = CountParameter(27);
        public static readonly string ExtraNote = CountParameter(28);
        public static readonly string Note1 = CountParameter(29);
        public static readonly string Note2 = CountParameter(30);
        public static readonly string Note3 = CountParameter(31);
        public static readonly string Note4 = CountParameter(32);
        public static readonly string Note5 = CountParameter(33);
        public static readonly string Note6 = CountParameter(34);
        public static readonly string Note7 = CountParameter(35);
        public static readonly string Note8 = CountParameter(36);
        public static readonly string Note9 = CountParameter(37);
        public static readonly string Note10 = CountParameter(38);
        public static readonly string Note11 = CountParameter(39);
        public static readonly string Note12 = CountParameter(40);
        public static readonly string Note13 = CountParameter(41);
        public static readonly string Note14 = CountParameter(42);
        public static readonly string Note15 = CountParameter(43);
        public static readonly string Note16 = CountParameter(44);
        public static readonly string Note17 = CountParameter(45);
        public static readonly string Note18 = CountParameter(46);
        public static readonly string Note19 = CountParameter(47);
        public static readonly string Note20 = CountParameter(48);
        public static readonly string Note21 = CountParameter(49);
        public static readonly string Note22 = CountParameter(50);
        public static readonly string Note23 = CountParameter(51);
        public static readonly string Note24 = CountParameter(52);
        public static readonly string Note25 = CountParameter(53);
        public static readonly string Note26 = CountParameter(54);
        public static readonly string Note27 = CountParameter(55);
        public static readonly string Note28 = CountParameter(56);
        public static readonly string Note29 = CountParameter(57);
        public static readonly string Note30 = CountParameter(58);
        public static readonly string Note31 = CountParameter(59);
        public static readonly string Note32 = CountParameter(60);
        public static readonly string Note33 = CountParameter(61);
        public static readonly string Note34 = CountParameter(62);
        public static readonly string Note35 = CountParameter(63);
        public static readonly string Note36 = CountParameter(64);
        public static readonly string Note37 = CountParameter(65);
        public static readonly string Note38 = CountParameter(66);
        public static readonly string Note39 = CountParameter(67);
        public static readonly string Note40 = CountParameter(68);
        public static readonly string Note41 = CountParameter(69);
        public static readonly string Note42 = CountParameter(70);
        public static readonly string Note43 = CountParameter(71);
        public static readonly string Note44 = CountParameter(72);
        public static readonly string Note45 = CountParameter(73);
        public static readonly string Note46 = CountParameter(74);
        public static readonly string Note47 = CountParameter(75);
        public static readonly string Note48 = CountParameter(76);
        public static readonly string Note49 = CountParameter(77);
        public static readonly string Note50 = CountParameter(78);
        public static readonly string Note51 = CountParameter(79);
        public static readonly string Note52 = CountParameter(80);
        public static readonly string Note53 = CountParameter(81);
        public static readonly string Note54 = CountParameter(82);
        public static readonly string Note55 = CountParameter(83);
        public static readonly string Note56 = CountParameter(84);
        public static readonly string Note57 = CountParameter(85);
        public static readonly string Note58 = CountParameter(86);
        public static readonly string Note59 = CountParameter(87);
        public static readonly string Note60 = CountParameter(88);
        public static readonly string Note61 = CountParameter(89);
        public static readonly string Note62 = CountParameter(90);
        public static readonly string Note63 = CountParameter(91);
        public static readonly string Note64 = CountParameter(92);
        public static readonly string Note65 = CountParameter(93);
        public static readonly string Note66 = CountParameter(94);
        public static readonly string Note67 = CountParameter(95);
        public static readonly string Note68 = CountParameter(96);
        public static readonly string PlantMixNum = CountParameter(97);
        public static readonly string PlantNum = CountParameter(98);
        public static readonly string StockContainer = CountParameter(99);
        public static readonly string StockOptions = CountParameter(100);

        private static string CountParameter(int number) => string.Format("a{0:D7}-b046-469d-99b0-eff253c6e912", number);
    }
}
