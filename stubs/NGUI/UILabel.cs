// Stand-in for NGUI: UILabel, a widget showing a line of text.
public class UILabel : UIWidget
{
    public string text = string.Empty;
}
