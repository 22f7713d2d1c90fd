/*
 * Shared rich-text styles for a large header and small pixel text; building them reads Assets font
 * paths, so touching Config also initializes Assets.
 */
using Otter;

namespace August2014Jam
{
    class Config
    {
        public Config():base()
        {
        }

        #region Rich Text Configs
        public static RichTextConfig RTHeaderBig = new RichTextConfig
        {
            FontSize = 20,
            Font = Assets.FontBig,
        };

        public static RichTextConfig RTSmallText = new RichTextConfig
        {
            FontSize = 9,
            Font = Assets.FontPixel
        };
        #endregion
    }
}
