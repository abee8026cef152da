namespace RampArrow
{
    /// <summary>
    /// Makes the two schemas of the ramp arrow (the ramp's settings and the arrow's position) known
    /// in this session, so that the updaters and commands find them cached.
    /// </summary>
    public static class RampLoader
    {
        public static void Initialize()
        {
            if (RampExtensibleStorage.GetSchema() == null)
                RampExtensibleStorage.CreateSchema();
            if (DirectShapeExtensibleStorage.GetSchema() == null)
                DirectShapeExtensibleStorage.CreateSchema();
        }
    }
}
