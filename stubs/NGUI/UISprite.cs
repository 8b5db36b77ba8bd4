// Stand-in for NGUI: UISprite, a widget showing one sprite of an atlas, chosen by name.
public class UISprite : UIWidget
{
    public string spriteName = string.Empty;
}
