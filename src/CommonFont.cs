/*
 * Holds the shared UI font and scaled font sizes. Load(true) fetches the font once and rescales
 * each size by Utils.scaleX, while Load(false) only drops the font.
 */
using UnityEngine;


public class CommonFont
{
	public static int Size50 = 50;
	public static int Size30 = 30;
	public static int Size28 = 28;
    public static int Size26 = 26;
	public static int Size24 = 24;
	public static int Size22 = 22;
	public static int Size20 = 20;
	public static int Size18 = 18;
	public static int Size16 = 16;
	public static int Size14 = 14;

	public static Font commonFont;

	public static void Load (bool isLoad) {
		if (isLoad) {
			if (!commonFont) {
				commonFont = Resources.Load ("Font/Font", typeof(Font)) as Font; ;
			}

            // Sizes are recomputed from fixed bases, so repeated loads don't compound. The cast
            // truncates: a scaleX of 0.75 gives Size30 = 22.
            Size50 = (int)(Utils.scaleX * 50);
			Size30 = (int)(Utils.scaleX * 30);
			Size28 = (int)(Utils.scaleX * 28);
			Size26 = (int)(Utils.scaleX * 26);
			Size24 = (int)(Utils.scaleX * 24);
			Size22 = (int)(Utils.scaleX * 22);
			Size20 = (int)(Utils.scaleX * 20);
			Size18 = (int)(Utils.scaleX * 18);
			Size16 = (int)(Utils.scaleX * 16);
			Size14 = (int)(Utils.scaleX * 14);
		} else {
			commonFont = null;
		}
	}

}
