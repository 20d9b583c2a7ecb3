/*
 * Holds the hit area of a 32x32 score icon at (3, 4), together with the shared ally, enemy and
 * self icons and their borders. These images live in static fields loaded by the first instance
 * built, so later instances reuse them. HasMouseOver tests a point against the area and records
 * the answer in HadMouseOver. The nested ScoreLine packs one line's text, icon, border, alignment
 * and colour. It measures the text in the small info font once, when it is built.
 */
using Zenmevel.Universal;

public class ScoreDisplay
{
    public static GameImage playerAllyImage = null;
    public static GameImage playerAllyBorderImage = null;
    public static GameImage playerEnemyImage = null;
    public static GameImage playerEnemyBorderImage = null;
    public static GameImage playerMeImage = null;
    public static GameImage playerMeBorderImage = null;

    private ZenmevelRectangle bounds;
    public ZenmevelRectangle Bounds { get { return this.bounds; } }
    public bool HadMouseOver = false;

    public ScoreDisplay()
    {
        this.bounds.Width = 32;
        this.bounds.Height = 32;
        this.bounds.X = 3;
        this.bounds.Y = 4;

        // Each image is fetched only while its static field is still null, so the loading happens
        // once across all instances.
        if(ScoreDisplay.playerAllyImage == null)
            ScoreDisplay.playerAllyImage = Game.Instance.GetGameImage("PlayerAlly", UnityEngine.TextureWrapMode.Clamp);
        if (ScoreDisplay.playerAllyBorderImage == null)
            ScoreDisplay.playerAllyBorderImage = Game.Instance.GetGameImage("PlayerAllyBorder", UnityEngine.TextureWrapMode.Clamp);
        if (ScoreDisplay.playerEnemyImage == null)
            ScoreDisplay.playerEnemyImage = Game.Instance.GetGameImage("PlayerEnemy", UnityEngine.TextureWrapMode.Clamp);
        if (ScoreDisplay.playerEnemyBorderImage == null)
            ScoreDisplay.playerEnemyBorderImage = Game.Instance.GetGameImage("PlayerEnemyBorder", UnityEngine.TextureWrapMode.Clamp);
        if (ScoreDisplay.playerMeImage == null)
            ScoreDisplay.playerMeImage = Game.Instance.GetGameImage("PlayerMe", UnityEngine.TextureWrapMode.Clamp);
        if (ScoreDisplay.playerMeBorderImage == null)
            ScoreDisplay.playerMeBorderImage = Game.Instance.GetGameImage("PlayerMeBorder", UnityEngine.TextureWrapMode.Clamp);
    }

    /// <summary>
    /// Also stores the result, so callers can read HadMouseOver later without passing the point
    /// again.
    /// </summary>
    public bool HasMouseOver(ZenmevelPoint P)
    {
        this.HadMouseOver = this.bounds.ContainsPoint(P);
        return this.HadMouseOver;
    }

    public class ScoreLine
    {
        public ZenmevelSize TextSize;
        public GameImage Icon;
        public GameImage BorderIcon;
        public string Text;
        public bool AlignRight;
        public int ImageColor;
        public ScoreLine(string Text, GameImage Icon, GameImage BorderIcon, bool AlignRight, int ImageColor, UnityRenderer R)
        {
            this.Text = Text;
            this.Icon = Icon;
            this.BorderIcon = BorderIcon;
            this.AlignRight = AlignRight;
            this.ImageColor = ImageColor;
            this.TextSize = R.MeasureGUIText(this.Text, FontType.SmallInfo);
        }
    }
}
