/*
 * Position/alpha presets for floating texts. RoadBlock passes PosInfo.ID.left where
 * ProgressPanelsV2.showFloatingText takes the byte alpha-change speed, so the ids are byte
 * constants; 5 is the speed every other caller uses.
 */
public static class PosInfo
{
    public static class ID
    {
        public const byte left = 5;
    }
}
