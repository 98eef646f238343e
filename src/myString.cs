using System;
using System.Drawing;
using solitaire.engine;

namespace tools.platform {

/// <summary>
/// A text drawn on the render's surface: one line, or a box of lines split at "\n". Sizes are in
/// pixels; draw puts the first line's baseline at y.
/// </summary>
internal class myString {

public int              textFontSize;

private Graphics        myStringGL;
private string          myStringText;
private string[]        myStringLines;
private float[]         myStringColor;
private FontStyle       myStringStyle;
private Font            myStringFont;

/// <summary>
/// One line in the colour rgba, or white when it is null; bold sets a bold face.
/// </summary>
public myString(Graphics gl, string text, int fontSize, float[] rgba, bool bold) {
   myStringGL        = gl;
   myStringColor     = rgba;
   myStringStyle     = bold ? FontStyle.Bold : FontStyle.Regular;
   textFontSize      = fontSize;
   setString(text);
}

/// <summary>
/// A box of lines. The box is the caller's estimate of the room the text needs: lines are not
/// wrapped, so the sizes answered are the text's own.
/// </summary>
public myString(Graphics gl, string text, int width, int height, int fontSize, bool bold)
   : this(gl, text, fontSize, null, bold) {
}

public void setString(string text) {
   myStringText      = text ?? "";
   myStringLines     = myStringText.Split('\n');
}

public void setFontSize(int fontSize) {
   if ( fontSize == textFontSize )
      return;
   textFontSize      = fontSize;
   trash(true, false, false);
}

private Font myStringGetFont() {
   if ( myStringFont == null )
      myStringFont   = new Font(FontFamily.GenericSansSerif, textFontSize, myStringStyle, GraphicsUnit.Pixel);
   return myStringFont;
}

private int myStringLineHeight() {
   Font font         = myStringGetFont();
   return (int)Math.Ceiling(font.Size * font.FontFamily.GetLineSpacing(myStringStyle) / font.FontFamily.GetEmHeight(myStringStyle));
}

/// <summary>
/// The widest line, in pixels.
/// </summary>
public float getWidth(bool scaled) {
   float width       = 0;
   foreach ( string line in myStringLines )
      width          = Math.Max(width, myStringGL.MeasureString(line, myStringGetFont(), PointF.Empty, StringFormat.GenericTypographic).Width);
   return width;
}

public int getHeight(bool scaled) {
   return myStringLines.Length * myStringLineHeight();
}

public int getAscent() {
   Font font         = myStringGetFont();
   return (int)Math.Round(font.Size * font.FontFamily.GetCellAscent(myStringStyle) / font.FontFamily.GetEmHeight(myStringStyle));
}

/// <summary>
/// Draws at (x, y) with the first line's baseline at y, in rgba (its alpha honoured), else in the
/// string's own colour.
/// </summary>
public void draw(int x, int y, int z, float[] rgba) {
   float[] color     = rgba ?? myStringColor ?? new float[] { 1.0f, 1.0f, 1.0f, 1.0f };
   int top           = y - getAscent();
   int lineHeight    = myStringLineHeight();
   using ( SolidBrush brush = new SolidBrush(render.renderColor(color)) ) {
      for ( int i = 0; i < myStringLines.Length; i++ )
         myStringGL.DrawString(myStringLines[i], myStringGetFont(), brush, x, top + i * lineHeight, StringFormat.GenericTypographic);
   }
}

/// <summary>
/// Lets go of the font, the only thing drawing holds; the next draw makes it again.
/// </summary>
public void trash(bool font, bool texture, bool buffer) {
   if ( myStringFont != null ) {
      myStringFont.Dispose();
      myStringFont   = null;
   }
}

public void dispose() {
   trash(true, true, true);
   myStringGL        = null;
   myStringLines     = null;
}
}
}
