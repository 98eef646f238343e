using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;

namespace solitaire.engine {

/// <summary>
/// The drawing surface: an off-screen bitmap of the window's size and the Graphics that draws on
/// it, which lives until the next resize.
/// </summary>
internal class render {

public Graphics         renderGL;
public Bitmap           renderBitmap;

public void renderSetSize(int width, int height) {
   if ( renderGL != null ) {
      renderGL.Dispose();
      renderBitmap.Dispose();
   }
   renderBitmap                  = new Bitmap(width < 1 ? 1 : width, height < 1 ? 1 : height);
   renderGL                      = Graphics.FromImage(renderBitmap);
   renderGL.SmoothingMode        = SmoothingMode.AntiAlias;
   renderGL.TextRenderingHint    = TextRenderingHint.AntiAlias;
}

public static Color renderColor(float[] rgba) {
   return Color.FromArgb((int)( rgba[3] * 255 ), (int)( rgba[0] * 255 ),
                         (int)( rgba[1] * 255 ), (int)( rgba[2] * 255 ));
}

/// <summary>
/// Fills the polygon of count x,y points, in pixels, in the colour rgba. mode 0, the only one
/// the games use, is a plain fill.
/// </summary>
public void renderDrawPolyArray(int[] xy, int count, float[] rgba, int mode) {
   Point[] points    = new Point[count];
   for ( int i = 0; i < count; i++ )
      points[i]      = new Point(xy[i * 2], xy[i * 2 + 1]);
   using ( SolidBrush brush = new SolidBrush(renderColor(rgba)) )
      renderGL.FillPolygon(brush, points);
}
}
}
