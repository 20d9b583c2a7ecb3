// Stands in for the game engine (UnityEngine): GUI styles, skins and content. There are no fonts;
// text is measured as if every character were 7 by 16 pixels.
using System;

namespace UnityEngine
{
    public class GUIStyleState
    {
        public Color textColor { get; set; }
    }

    public class GUIStyle
    {
        private const float CharWidth = 7f;
        private const float LineHeight = 16f;

        public GUIStyleState normal { get; set; } = new GUIStyleState();

        /// <summary>Width of the longest line by the number of lines.</summary>
        public Vector2 CalcSize( GUIContent content )
        {
            string[] lines = ( content.text ?? "" ).Split( '\n' );
            int longest = 0;
            foreach ( string line in lines )
                longest = Math.Max( longest, line.Length );
            return new Vector2( longest * CharWidth, lines.Length * LineHeight );
        }

        /// <summary>Height of the text when its words wrap at Width.</summary>
        public float CalcHeight( GUIContent content, float width )
        {
            int perLine = Math.Max( 1, (int)( width / CharWidth ) );
            int lines = 0;
            foreach ( string line in ( content.text ?? "" ).Split( '\n' ) )
            {
                lines++;
                int used = 0;
                foreach ( string word in line.Split( ' ' ) )
                {
                    int need = used == 0 ? word.Length : used + 1 + word.Length;
                    if ( need <= perLine || used == 0 )
                        used = need;
                    else
                    {
                        lines++;
                        used = word.Length;
                    }
                    while ( used > perLine )
                    {
                        lines++;
                        used -= perLine;
                    }
                }
            }
            return lines * LineHeight;
        }
    }

    public class GUIContent
    {
        public string text { get; set; }
    }

    public class GUISkin : Object
    {
        public GUIStyle button { get; set; } = new GUIStyle();
        public GUIStyle textField { get; set; } = new GUIStyle();
        public GUIStyle window { get; set; } = new GUIStyle();
        public GUIStyle[] customStyles { get; set; } = new GUIStyle[0];
    }
}
