namespace MDXParameter.Properties
{
    internal class Resources
    {
        /// <summary>
        /// The egg timer shown while a trace runs: a blank placeholder image.
        /// </summary>
        internal static global::System.Drawing.Bitmap egg_timer_icon_rw
        {
            get
            {
                return new global::System.Drawing.Bitmap(18, 32);
            }
        }
    }
}
