/*
 * Rasterizes shapes into a Texture2D on the CPU: plain and anti-aliased lines, wide lines,
 * quadratic Bezier segments, circles, texture stamps, brush dabs and solid squares. Every blend
 * goes through mergeColors, which mixes RGB by a weight and keeps the destination pixel's alpha.
 * Methods ending in Colors read the canvas from a Color[] indexed row-major as y * texWidth + x.
 * Most of them write each result to both that array and the texture, but the two brush variants
 * write only the texture. Nothing here calls Texture2D.Apply, so changes appear only after the
 * caller applies them.
 */
using UnityEngine;
using System;

public class TextureDraw {

    /// <summary>
    /// Integer Bresenham line that includes both endpoints and works in any direction. error tracks
    /// dx + dy with dy kept negative, and when both tests pass in one iteration the step is
    /// diagonal. For (0,0) to (3,1): dx 3, dy -1, error 2, giving pixels (0,0), (1,0), (2,1),
    /// (3,1).
    /// </summary>
    public static void DrawLine(Texture2D tex, int x0, int y0, int x1, int y1, Color col) {
        int dx = Mathf.Abs(x1 - x0);
        int sx = x0 < x1 ? 1 : -1;
        int dy = -Mathf.Abs(y1 - y0);
        int sy = y0 < y1 ? 1 : -1;
        int error = dx + dy;

        while (true) {
            tex.SetPixel(x0, y0, col);

            if (x0 == x1 && y0 == y1)
                break;
            int e2 = 2 * error;
            if (e2 >= dy) {
                error = error + dy;
                x0 = x0 + sx;
            }
            if (e2 <= dx) {
                error = error + dx;
                y0 = y0 + sy;
            }
        }
    }

    /// <summary>
    /// Anti-aliased line using the same error stepping. Each main pixel is blended over its current
    /// colour with weight 1 - abs(err - dx + dy) / ed, where ed is the line length. The pixel
    /// across the line is blended by its own distance when that distance is under one pixel. A
    /// horizontal line from (0,0) to (4,0) has ed 4 and err 4, so every weight is 1 and no
    /// neighbour is touched.
    /// </summary>
    public static void DrawAALine(Texture2D tex, int x0, int y0, int x1, int y1, Color col) {
        int dx = Mathf.Abs(x1 - x0);
        int sx = x0 < x1 ? 1 : -1;
        int dy = Mathf.Abs(y1 - y0);
        int sy = y0 < y1 ? 1 : -1;
        int err = dx - dy;
        int e2, x2, y2;
        // Euclidean length truncated to int. A zero-length line uses 1, so the divisions below
        // never divide by zero and the single pixel gets full weight.
        int ed = dx + dy == 0 ? 1 : (int)Mathf.Sqrt((float)dx * dx + (float)dy * dy);

        for (; ; ) {
            float a = ((float)Mathf.Abs(err - dx + dy)) / ed;

            Color finalColor = mergeColors(col, tex.GetPixel(x0, y0), 1 - a);
            tex.SetPixel(x0, y0, finalColor);

            e2 = err; x2 = x0;
            // Horizontal step: the row neighbour at y0 + sy is shaded before x0 advances, and the
            // walk ends here once x0 has reached the last column.
            if (2 * e2 >= -dx) {
                if (x0 == x1) break;
                if (e2 + dy < ed) {
                    float value = ((float)e2 + dy) / ed;
                    Color newColor = mergeColors(col, tex.GetPixel(x0, y0 + sy), 1 - value);
                    tex.SetPixel(x0, y0 + sy, newColor);
                }
                err -= dy; x0 += sx;
            }
            // Vertical step: x2 holds the column from before this iteration's x step, so the
            // shaded neighbour is placed relative to that column.
            if (2 * e2 <= dy) {
                if (y0 == y1) break;
                if (dx - e2 < ed) {
                    float value = ((float)dx - e2) / ed;
                    Color newColor = mergeColors(col, tex.GetPixel(x2 + sx, y0), 1 - value);
                    tex.SetPixel(x2 + sx, y0, newColor);
                }

                err += dx; y0 += sy;
            };
        }
    }

    /// <summary>
    /// Same stepping and weights as DrawAALine, but the current colour comes from texPixels instead
    /// of GetPixel. Each result is stored back into texPixels and then set on tex. Every touched
    /// pixel, including the one-pixel neighbour across the line, must lie inside the texWidth-wide
    /// grid the array holds.
    /// </summary>
    public static void DrawAALineColors(Texture2D tex, int x0, int y0, int x1, int y1, Color col, Color[] texPixels, int texWidth) {
        int dx = Mathf.Abs(x1 - x0);
        int sx = x0 < x1 ? 1 : -1;
        int dy = Mathf.Abs(y1 - y0);
        int sy = y0 < y1 ? 1 : -1;
        int err = dx - dy;
        int e2, x2, y2;
        int ed = dx + dy == 0 ? 1 : (int)Mathf.Sqrt((float)dx * dx + (float)dy * dy);

        for (; ; ) {
            float a = ((float)Mathf.Abs(err - dx + dy)) / ed;

            // Because the array is written first, later reads in this call and later Colors calls
            // blend over the updated pixel.
            texPixels[(y0 * texWidth) + x0] = mergeColors(col, texPixels[(y0 * texWidth) + x0], 1 - a);
            tex.SetPixel(x0, y0, texPixels[(y0 * texWidth) + x0]);

            e2 = err; x2 = x0;
            if (2 * e2 >= -dx) {
                if (x0 == x1) break;
                if (e2 + dy < ed) {
                    float value = ((float)e2 + dy) / ed;
                    texPixels[((y0 + sy) * texWidth) + x0] = mergeColors(col, texPixels[((y0 + sy) * texWidth) + x0], 1 - value);
                    tex.SetPixel(x0, y0 + sy, texPixels[((y0 + sy) * texWidth) + x0]);
                }
                err -= dy; x0 += sx;
            }
            if (2 * e2 <= dy) {
                if (y0 == y1) break;
                if (dx - e2 < ed) {
                    float value = ((float)dx - e2) / ed;
                    texPixels[(y0 * texWidth) + x2 + sx] = mergeColors(col, texPixels[(y0 * texWidth) + x2 + sx], 1 - value);
                    tex.SetPixel(x2 + sx, y0, texPixels[(y0 * texWidth) + x2 + sx]);
                }

                err += dx; y0 += sy;
            };
        }
    }


    /// <summary>
    /// Wide anti-aliased line. After each x step of the error walk it fills a span of pixels
    /// stepping in the sy direction, and after each y step a span stepping in the sx direction. A
    /// span extends while the error stays under len times the half-width, and every pixel is
    /// blended over its current colour.
    /// </summary>
    public static void DrawAALineWidth(Texture2D tex, int x0, int y0, int x1, int y1, int wd, Color col) {
        var dx = Mathf.Abs(x1 - x0); var sx = x0 < x1 ? 1 : -1;
        var dy = Mathf.Abs(y1 - y0); var sy = y0 < y1 ? 1 : -1;
        bool isHigh = false;
        bool firstCircle = false;

        // For even widths, the one-pixel anti-aliased line is drawn first and the centre pixel
        // below is left to it. Only one span kind is then written: x-step spans when dx >= dy,
        // y-step spans otherwise. Traced: wd 2 becomes 3 and then half-width 2, and wd 4 becomes 7
        // and then 4. Odd wd 3 and 5 give 2 and 3.
        if (wd % 2 == 0) {
            isHigh = true;
            DrawAALine(tex, x0, y0, x1, y1, col);
            wd = (wd - 1) * 2 + 1;
            if (dx < dy) {
                firstCircle = true;
            }
        }

        int err = dx - dy, e2, x2, y2;
        float len = dx + dy == 0 ? 1 : Mathf.Sqrt((float)dx * dx + (float)dy * dy);

        wd = (wd + 1) / 2;
        for (; ; ) { /* pixel loop */
            // acolor is the pixel's distance from the true line in pixels minus (wd - 1), floored
            // at 0. Pixels within wd - 1 of the line therefore get full colour, and only the
            // outermost one fades.
            float acolor = Mathf.Max(0, Mathf.Abs(err - dx + dy) / (float)len - wd + 1);
            Color finalColor = mergeColors(col, tex.GetPixel(x0, y0), 1 - acolor);

            if(!isHigh)
                tex.SetPixel(x0, y0, finalColor);

            e2 = err;
            x2 = x0;
            if (2 * e2 >= -dx) { /* x step */
                e2 += dy;
                y2 = y0;
                // Each pass moves y2 one row and adds dx to e2, stopping once e2 reaches len * wd.
                // For lines with dx <= dy the span also stops once y2 has reached the end row y1.
                for (; e2 < len * wd && (y1 != y2 || dx > dy); e2 += dx) {
                    y2 += sy;
                    float value = Mathf.Max(0, Mathf.Abs(e2) / len - wd + 1);
                    Color newColor = mergeColors(col, tex.GetPixel(x0, y2), 1 - value);
                    if (!isHigh || !firstCircle) {
                        tex.SetPixel(x0, y2, newColor);
                    }
                }
                if (x0 == x1) break;
                // The span loop consumed e2, so it is reset to the pre-step error before the
                // y-step test below; otherwise that test would see the span's final value.
                e2 = err; err -= dy; x0 += sx;
            }
            if (2 * e2 <= dy) { /* y step */
                e2 = dx - e2;
                // Mirror of the span above, moving x2 outward from the column held before the x
                // step. For lines with dx >= dy it stops once x2 has reached the end column x1.
                for (; e2 < len * wd && (x1 != x2 || dx < dy); e2 += dy) {
                    x2 += sx;
                    float value = Mathf.Max(0, Mathf.Abs(e2) / len - wd + 1);
                    Color newColor = mergeColors(col, tex.GetPixel(x2, y0), 1 - value);
                    if (!isHigh || firstCircle) {
                        tex.SetPixel(x2, y0, newColor);
                    }
                }
                if (y0 == y1) break;
                err += dx; y0 += sy;
            }
        }
    }

    /// <summary>
    /// Same algorithm as DrawAALineWidth, reading from texPixels and writing each pixel to both
    /// texPixels and tex. For even widths, DrawAALineColors runs first and updates texPixels, so
    /// the spans then blend over that line.
    /// </summary>
    public static void DrawAALineWidthColors(Texture2D tex, int x0, int y0, int x1, int y1, int wd, Color col, Color[] texPixels, int texWidth) {
        var dx = Mathf.Abs(x1 - x0); var sx = x0 < x1 ? 1 : -1;
        var dy = Mathf.Abs(y1 - y0); var sy = y0 < y1 ? 1 : -1;
        bool isHigh = false;
        bool firstCircle = false;

        if (wd % 2 == 0) {
            isHigh = true;
            DrawAALineColors(tex, x0, y0, x1, y1, col, texPixels, texWidth);
            wd = (wd - 1) * 2 + 1;
            if (dx < dy) {
                firstCircle = true;
            }
        }

        int err = dx - dy, e2, x2, y2;
        float len = dx + dy == 0 ? 1 : Mathf.Sqrt((float)dx * dx + (float)dy * dy);

        wd = (wd + 1) / 2;
        for (; ; ) { /* pixel loop */
            float acolor = Mathf.Max(0, Mathf.Abs(err - dx + dy) / (float)len - wd + 1);
            Color finalColor = mergeColors(col, texPixels[(y0 * texWidth) + x0], 1 - acolor);

            if (!isHigh) {
                texPixels[(y0 * texWidth) + x0] = finalColor;
                tex.SetPixel(x0, y0, finalColor);
            }

            e2 = err;
            x2 = x0;
            if (2 * e2 >= -dx) { /* x step */
                e2 += dy;
                y2 = y0;
                for (; e2 < len * wd && (y1 != y2 || dx > dy); e2 += dx) {
                    y2 += sy;
                    float value = Mathf.Max(0, Mathf.Abs(e2) / len - wd + 1);
                    Color newColor = mergeColors(col, texPixels[(y2 * texWidth) + x0], 1 - value);
                    if (!isHigh || !firstCircle) {
                        texPixels[(y2 * texWidth) + x0] = newColor;
                        tex.SetPixel(x0, y2, newColor);
                    }
                }
                if (x0 == x1) break;
                e2 = err; err -= dy; x0 += sx;
            }
            if (2 * e2 <= dy) { /* y step */
                e2 = dx - e2;
                for (; e2 < len * wd && (x1 != x2 || dx < dy); e2 += dy) {
                    x2 += sx;
                    float value = Mathf.Max(0, Mathf.Abs(e2) / len - wd + 1);
                    Color newColor = mergeColors(col, texPixels[(y0 * texWidth) + x2], 1 - value);
                    if (!isHigh || firstCircle) {
                        texPixels[(y0 * texWidth) + x2] = newColor;
                        tex.SetPixel(x2, y0, newColor);
                    }
                }
                if (y0 == y1) break;
                err += dx; y0 += sy;
            }
        }
    }

    /// <summary>
    /// Thickens the segment by drawing it five times: in place and shifted one pixel left, right,
    /// up and down. Each pass blends over the previous ones, so overlapping pixels move further
    /// toward col.
    /// </summary>
    public static void drawQuadBezierSegAAWidth(Texture2D tex, int x0, int y0, int x1, int y1, int x2, int y2, Color col) { /* plot anti-aliased quadratic Bezier segment */
        drawQuadBezierSegAA(tex, x0, y0, x1, y1, x2, y2, col);
        drawQuadBezierSegAA(tex, x0+1, y0, x1+1, y1, x2+1, y2, col);
        drawQuadBezierSegAA(tex, x0-1, y0, x1-1, y1, x2-1, y2, col);
        drawQuadBezierSegAA(tex, x0, y0+1, x1, y1+1, x2, y2+1, col);
        drawQuadBezierSegAA(tex, x0, y0-1, x1, y1-1, x2, y2-1, col);
    }

        /// <summary>
        /// Anti-aliased quadratic Bezier from P0 through control point P1 to P2, stepped by forward
        /// differences held in long and double. P1 must lie between P0 and P2 on each axis. P0
        /// (0,0), P1 (5,0), P2 (10,10) passes, while P1 (12,0) gives xx * sx = 24 and returns with
        /// nothing drawn. The loop runs while dy &lt; dx, and DrawAALine finishes the rest.
        /// </summary>
        public static void drawQuadBezierSegAA(Texture2D tex, int x0, int y0, int x1, int y1, int x2,
                                               int y2, Color col) { /* plot anti-aliased quadratic Bezier segment */


        int sx = x2 - x1, sy = y2 - y1;
        long xx = x0 - x1, yy = y0 - y1, xy;
        double dx, dy, err, ed;
        double cur = xx * sy - yy * sx;

        // Nothing is drawn when either product is positive: the gradient would change sign.
        if (xx * sx > 0 || yy * sy > 0) {
            return;
        }

        // When P2 is farther from P1 than P0 (squared lengths compared in long), the ends are
        // swapped. sx and sy still hold P2 - P1, so sx + x1 is the old x2, and the cross product
        // flips sign with the reversed order.
        if (sx * (long)sx + sy * (long)sy > xx * xx + yy * yy) {
            x2 = x0;
            x0 = sx + x1;
            y2 = y0;
            y0 = sy + y1;
            cur = -cur;  /* swap P0 P2 */
        }
        if (cur != 0) {      /* no straight line */

            // xx and yy become P0 + P2 - 2*P1 per axis, multiplied by the step sign toward P2.
            // Their squares and the cross term xy then serve as second differences, while sx and
            // sy become unit steps.
            xx += sx; sx = x0 < x2 ? 1 : -1;
            xx *= sx;
            yy += sy; sy = y0 < y2 ? 1 : -1;
            yy *= sy;
            xy = 2 * xx * yy;
            xx *= xx;
            yy *= yy; /* differences 2nd degree */
            if (cur * sx * sy < 0) { /* negated curvature? */
                xx = -xx;
                yy = -yy;
                xy = -xy;
                cur = -cur;
            }
            dx = 4.0 * sy * (x1 - x0) * cur + xx - xy; /* differences 1st degree */
            dy = 4.0 * sx * (y0 - y1) * cur + yy - xy;
            xx += xx;
            yy += yy;
            err = dx + dy + xy; /* error 1st step */
            do {
                // ed is the larger gradient component and cur the smaller. edScaled adds a
                // correction that grows with cur, and the pixel weight is 1 - abs(err - dx - dy -
                // xy) / edScaled.
                cur = Mathf.Min((float)(dx + xy), (float)(-xy - dy));
                ed = Mathf.Max((float)(dx + xy), (float)(-xy - dy));  /* approximate error distance */
                float edScaled = (float)(ed + 2 * ed * cur * cur / (4 * ed * ed + cur * cur));
                var value = Mathf.Abs(((float)(err - dx - dy - xy))) / edScaled;
                Color finalColor = mergeColors(col, tex.GetPixel(x0, y0), 1 - value);
                tex.SetPixel(x0, y0, finalColor);

                if (x0 == x2 && y0 == y2) return;  /* last pixel -> curve finished */
                x1 = x0; cur = dx - err;
                // The y-step decision is taken from err before the x step changes err and dx, so
                // both steps can fire in one pass for a diagonal move.
                int e2 = 2 * Convert.ToInt32(err < dx);
                if (2 * err + dx > 0) { /* x step */
                    // Shades the pixel beside the curve at y0 + sy. The y-step branch below does
                    // the same at column x1 + sx, where x1 is reused to hold the column from
                    // before the x step.
                    if (err - dy < ed) {
                        var value2 = Mathf.Abs(((float)err - (float)dy)) / edScaled;
                        Color newColor = mergeColors(col, tex.GetPixel(x0, y0 + sy), 1 - value2);
                        tex.SetPixel(x0, y0 + sy, newColor);
                    }
                    x0 += sx; dx -= xy; err += dy += yy;
                }
                if (e2 != 0) { /* y step */
                    if (cur < ed) {
                        var value2 = Mathf.Abs((float)cur) / edScaled;
                        Color newColor = mergeColors(col, tex.GetPixel(x1 + sx, y0), 1 - value2);
                        tex.SetPixel(x1 + sx, y0, newColor);
                    }
                    y0 += sy; dy -= xy; err += dx += xx;
                } /* gradient steps */
            } while (dy < dx); /* gradient condition */

        }
        // Draws from wherever the loop stopped to P2. When the points are collinear (cur == 0),
        // this line is the whole segment.
        DrawAALine(tex, x0, y0, x2, y2, col);/* plot remaining part to end */

    }

    /// <summary>
    /// Full-colour version of drawQuadBezierSegAA with the same axis requirement on P1, the same
    /// end swap and the same difference setup. Each pass sets one pixel, and the tail is drawn with
    /// DrawLine.
    /// </summary>
    public static void drawQuadBezierSeg(Texture2D tex, int x0, int y0, int x1, int y1, int x2,
                                               int y2, Color col) { /* plot quadratic Bezier segment */


        int sx = x2 - x1, sy = y2 - y1;
        long xx = x0 - x1, yy = y0 - y1, xy;
        double dx, dy, err, ed;
        double cur = xx * sy - yy * sx;

        if (xx * sx > 0 || yy * sy > 0) {
            return;
        }

        if (sx * (long)sx + sy * (long)sy > xx * xx + yy * yy) {
            x2 = x0;
            x0 = sx + x1;
            y2 = y0;
            y0 = sy + y1;
            cur = -cur;  /* swap P0 P2 */
        }
        if (cur != 0) {      /* no straight line */

            xx += sx; sx = x0 < x2 ? 1 : -1;
            xx *= sx;
            yy += sy; sy = y0 < y2 ? 1 : -1;
            yy *= sy;
            xy = 2 * xx * yy;
            xx *= xx;
            yy *= yy; /* differences 2nd degree */
            if (cur * sx * sy < 0) { /* negated curvature? */
                xx = -xx;
                yy = -yy;
                xy = -xy;
                cur = -cur;
            }
            dx = 4.0 * sy * cur * (x1 - x0) + xx - xy; /* differences 1st degree */
            dy = 4.0 * sx * cur * (y0 - y1) + yy - xy;
            xx += xx;
            yy += yy;
            err = dx + dy + xy; /* error 1st step */
            do {
                tex.SetPixel(x0, y0, col); /* plot curve */

                if (x0 == x2 && y0 == y2) return;  /* last pixel -> curve finished */
                // Taken before the x step changes err and dx, so the y-step test uses this pass's
                // starting error.
                int antiError = 2 * Convert.ToInt32(err < dx);
                if (2 * err > dy) { /* x step */
                    x0 += sx; dx -= xy; err += dy += yy;
                }
                if (antiError != 0) { /* y step */
                    y0 += sy; dy -= xy; err += dx += xx;
                } /* gradient steps */
            } while (dy < dx); /* gradient condition */

        }
        DrawLine(tex, x0, y0, x2, y2, col);/* plot remaining part to end */

    }

    /// <summary>
    /// Midpoint circle outline. x runs from -r up to 0 and y from 0 upward, and each iteration sets
    /// four pixels rotated by quarter turns about (xm, ym). For r = 1 the single pass sets (xm+1,
    /// ym), (xm, ym+1), (xm-1, ym) and (xm, ym-1), then x reaches 0 and the loop ends.
    /// </summary>
    public static void drawCircle(Texture2D tex, int xm, int ym, int r, Color col) { /* draw a circle outline */
        int x = -r, y = 0; /* II. Quadrant */
        int err = 2 - 2 * r; /* error of 1.step */
        do {
            tex.SetPixel(xm - x, ym + y, col); /*   I. Quadrant */
            tex.SetPixel(xm - y, ym - x, col); /*  II. Quadrant */
            tex.SetPixel(xm + x, ym - y, col); /* III. Quadrant */
            tex.SetPixel(xm + y, ym + x, col); /*  IV. Quadrant */

            // The parameter r is reused to hold this iteration's starting error. The first test
            // and the first half of the second compare against it instead of the err just updated.
            r = err;
            if (r <= y) err += ++y * 2 + 1;           /* e_xy+e_y < 0 */
            if (r > x || err > y) err += ++x * 2 + 1; /* e_xy+e_x > 0 or no 2nd y-step */
        } while (x < 0);
    }

    /// <summary>
    /// Sets every pixel strictly inside radius r. The half-open loops lose nothing, since any point
    /// with x or y equal to r fails the strict test anyway. r = 1 sets only the centre, and r = 0
    /// sets nothing.
    /// </summary>
    public static void drawFillCircle(Texture2D tex, int xm, int ym, int r, Color col) { /* draw a filled circle */
        for (int y = -r; y < r; y++) {
            for (int x = -r; x < r; x++) {
                if ((x * x) + (y * y) < (r * r)) {
                    tex.SetPixel(xm + x, ym + y, col);
                }
            }
        }
    }

    /// <summary>
    /// Stamps drawTexture centred on (x, y): a 5-pixel width spans x-2 to x+2, and an even 4-pixel
    /// width spans x-2 to x+1. Source pixels with zero alpha are skipped, and the others blend by
    /// their own alpha.
    /// </summary>
    public static void drawTexture(Texture2D tex, int x, int y, Texture2D drawTexture, bool rotateX = false, bool rotateY = false) {
        int width = drawTexture.width;
        int height = drawTexture.height;
        int texX = x - width / 2;
        int texY = y - height / 2;

        for (int i = 0; i < width; i++) {
            for (int j = 0; j < height; j++) {
                // rotateX and rotateY mirror the source horizontally and vertically by reading
                // from the opposite edge.
                int j1 = rotateX ? width - 1 - i : i;
                int j2 = rotateY ? height - 1 - j : j;
                Color drawColor = drawTexture.GetPixel(j1, j2);
                float drawAlpha = drawColor.a;

                if (drawAlpha > 0) {
                    int newX = texX + i;
                    int newY = texY + j;
                    Color finalColor = mergeColors(drawColor, tex.GetPixel(newX, newY), drawAlpha);
                    tex.SetPixel(newX, newY, finalColor);
                }
            }
        }
    }

    /// <summary>
    /// Mixes RGB with colorOver weighted by alpha and colorOrigin by 1 - alpha; the result keeps
    /// colorOrigin's alpha. Red over a blue pixel of alpha 0.5 at weight 0.25 gives (0.25, 0, 0.75)
    /// with alpha 0.5. The weight is not clamped here.
    /// </summary>
    public static Color mergeColors(Color colorOver, Color colorOrigin, float alpha) {
        float oldAlpha = colorOrigin.a;
        colorOver.a = 1;
        colorOrigin.a = 1;

        Color colorOverAlpha = colorOver * alpha;
        Color colorOriginAlpha = colorOrigin * (1 - alpha);
        Color finalColor = colorOverAlpha + colorOriginAlpha;
        finalColor.a = oldAlpha;
        return finalColor;
    }

    /// <summary>
    /// Copies columns lastTextureX through newTextureX inclusive, at the same coordinates in both
    /// textures, over the full height of drawTexture. Non-transparent source pixels overwrite the
    /// target without blending, and nothing is copied when lastTextureX exceeds newTextureX.
    /// </summary>
    public static void drawTextureFromPos(Texture2D tex, int lastTextureX, int newTextureX, Texture2D drawTexture) {
        int height = drawTexture.height;

        for (int i = lastTextureX; i <= newTextureX; i++) {
            for (int j = 0; j < height; j++) {
                Color drawColor = drawTexture.GetPixel(i, j);
                float drawAlpha = drawColor.a;
                if (drawAlpha > 0) {
                    tex.SetPixel(i, j, drawColor);
                }
            }
        }
    }

    /// <summary>
    /// Brush dab centred on (x, y). Where the brush pixel and drawTexture's pixel at the same
    /// canvas coordinate both have alpha above zero, drawTexture's colour is blended into tex with
    /// the brush alpha as weight.
    /// </summary>
    public static void drawTextureInPosWithBrush(Texture2D tex, int x, int y, Texture2D drawTexture, Texture2D brush) {
        int width = brush.width;
        int height = brush.height;

        int texX = x - width / 2;
        int texY = y - height / 2;

        for (int i = 0; i < width; i++) {
            for (int j = 0; j < height; j++) {
                int newX = texX + i;
                int newY = texY + j;

                Color brushColor = brush.GetPixel(i, j);
                float brushAlpha = brushColor.a;

                Color drawColor = drawTexture.GetPixel(newX, newY);

                if (brushAlpha > 0 && drawColor.a > 0) {

                    Color finalColor = mergeColors(drawColor, tex.GetPixel(newX, newY), brushAlpha);
                    tex.SetPixel(newX, newY, finalColor);
                }
            }
        }
    }

    /// <summary>
    /// Array version of drawTexture: stamps the overlay centred on (x, y) and clips it to the
    /// canvas, with each height taken as array length divided by width. A 10-wide overlay at x = 2
    /// starts at -3, so its first 3 columns are dropped, width becomes 7 and drawing begins at
    /// canvas column 0. A stamp fully off the canvas leaves width or height at zero or below, and
    /// nothing is drawn.
    /// </summary>
    public static void drawTextureInPosColors(Texture2D tex, int x, int y, Color[] texPixels, Color[] overTexturePixels, int texWidth, int overTexWidth, bool rotateX = false, bool rotateY = false) {
        int overTexHeight = overTexturePixels.Length/overTexWidth;
        int texHeight = texPixels.Length / texWidth;

        int texX = x - overTexWidth / 2;
        int texY = y - overTexHeight / 2;

        int texOverTexturePosX = 0;
        int texOverTexturePosY = 0;

        int width = overTexWidth;
        int height = overTexHeight;

        if(texX < 0) {
            texOverTexturePosX -= texX;
            width += texX;
            texX = 0;
        }
        if(texY < 0) {
            texOverTexturePosY -= texY;
            height += texY;
            texY = 0;
        }
        if(texX + width > texWidth) {
            width = texWidth - texX;
        }
        if(texY + height > texHeight) {
            height = texHeight - texY;
        }
        for (int i = 0; i < width; i++) {
            for (int j = 0; j < height; j++) {
                int posOtX = texOverTexturePosX + i;
                int posOtY = texOverTexturePosY + j;
                // Mirroring is applied to the overlay coordinate after the clip offset, so a
                // clipped, mirrored stamp shows the matching part of the flipped image.
                int j1 = rotateX ? overTexWidth - 1 - posOtX : posOtX;
                int j2 = rotateY ? overTexHeight - 1 - posOtY : posOtY;

                int newX = texX + i;
                int newY = texY + j;

                Color drawColor = overTexturePixels[(j2 * overTexWidth) + j1];
                float drawAlpha = drawColor.a;

                if (drawAlpha > 0) {
                    texPixels[(newY * texWidth) + newX] = mergeColors(drawColor, texPixels[(newY * texWidth) + newX], drawAlpha);
                    tex.SetPixel(newX, newY, texPixels[(newY * texWidth) + newX]);
                }
            }
        }
    }

    /// <summary>
    /// Paints drawTexturePixels, a source the same size as the canvas, through a brush centred on
    /// (x, y), clipped as above. paintAlphas keeps the strongest brush alpha used per pixel, and
    /// texPixels is read but never written, so each repaint blends from the unchanged base colour.
    /// Dabs of 0.3, 0.6 and 0.4 on one pixel paint at 0.3, repaint at 0.6, then skip, leaving the
    /// base mixed 60% toward the source.
    /// </summary>
    public static void drawTextureInPosWithBrushColors(Texture2D tex, int x, int y, Color[] texPixels, Color[] brushPixels, Color[] drawTexturePixels, int brushWidth, int texWidth, float[] paintAlphas) {

        int brushHeight = brushPixels.Length / brushWidth;
        int texHeight = texPixels.Length / texWidth;

        int texX = x - brushWidth / 2;
        int texY = y - brushHeight / 2;

        int texBrushPosX = 0;
        int texBrushPosY = 0;

        int width = brushWidth;
        int height = brushHeight;
        if (texX < 0) {
            texBrushPosX -= texX;
            width += texX;
            texX = 0;
        }
        if (texY < 0) {
            texBrushPosY -= texY;
            height += texY;
            texY = 0;
        }
        if (texX + width > texWidth) {
            width = texWidth - texX;
        }
        if (texY + height > texHeight) {
            height = texHeight - texY;
        }

        for (int i = 0; i < width; i++) {
            for (int j = 0; j < height; j++) {
                int newBrushX = texBrushPosX + i;
                int newBrushY = texBrushPosY + j;

                int newX = texX + i;
                int newY = texY + j;

                Color brushColor = brushPixels[(newBrushY * brushWidth) + newBrushX];
                float brushAlpha = brushColor.a;

                int pixelPos = (newY * texWidth) + newX;

                Color drawColor = drawTexturePixels[pixelPos];

                // Skips the pixel when the source already equals the base colour, when the brush
                // or source is transparent, or when an equal or stronger dab was already applied.
                if (drawColor != texPixels[pixelPos] && brushAlpha > 0 && drawColor.a > 0 && paintAlphas[pixelPos] < brushAlpha) {
                    paintAlphas[pixelPos] = brushAlpha;
                    Color finalColor = mergeColors(drawColor, texPixels[pixelPos], brushAlpha);
                    tex.SetPixel(newX, newY, finalColor);
                }
            }
        }
    }

    /// <summary>
    /// Same brush and clipping scheme with one solid colour. _maskAlphas keeps the strongest brush
    /// alpha per pixel, and because texPixels is not updated, overlapping dabs never go beyond the
    /// strongest one.
    /// </summary>
    public static void drawColorInPosWithBrushColors(Texture2D tex, int x, int y, Color[] texPixels, Color[] brushPixels, Color drawColor, int brushWidth, int texWidth, float[] _maskAlphas) {

        int brushHeight = brushPixels.Length / brushWidth;
        int texHeight = texPixels.Length / texWidth;

        int texX = x - brushWidth / 2;
        int texY = y - brushHeight / 2;

        int texBrushPosX = 0;
        int texBrushPosY = 0;

        int width = brushWidth;
        int height = brushHeight;
        if (texX < 0) {
            texBrushPosX -= texX;
            width += texX;
            texX = 0;
        }
        if (texY < 0) {
            texBrushPosY -= texY;
            height += texY;
            texY = 0;
        }
        if (texX + width > texWidth) {
            width = texWidth - texX;
        }
        if (texY + height > texHeight) {
            height = texHeight - texY;
        }

        for (int i = 0; i < width; i++) {
            for (int j = 0; j < height; j++) {
                int newBrushX = texBrushPosX + i;
                int newBrushY = texBrushPosY + j;

                int newX = texX + i;
                int newY = texY + j;

                Color brushColor = brushPixels[(newBrushY * brushWidth) + newBrushX];
                float brushAlpha = brushColor.a;

                int pixelPos = (newY * texWidth) + newX;

                if (brushAlpha > 0 && _maskAlphas[pixelPos] < brushAlpha) {
                    _maskAlphas[pixelPos] = brushAlpha;
                    Color finalColor = mergeColors(drawColor, texPixels[pixelPos], brushAlpha); ;
                    tex.SetPixel(newX, newY, finalColor);
                }
            }
        }
    }

    /// <summary>
    /// Fills a square of side overTextureSize centred on (x, y) with a solid colour, clipped to the
    /// canvas. The colour goes into texPixels, and into the texture too when tex is not null.
    /// </summary>
    public static void drawColorAreaInPosColors(Texture2D tex, int x, int y, int overTextureSize, Color[] texPixels, Color overTextureColor, int texWidth) {
        int texHeight = texPixels.Length / texWidth;

        int texX = x - overTextureSize / 2;
        int texY = y - overTextureSize / 2;

        int texBrushPosX = 0;
        int texBrushPosY = 0;

        int width = overTextureSize;
        int height = overTextureSize;

        if (texX < 0) {
            texBrushPosX -= texX;
            width += texX;
            texX = 0;
        }
        if (texY < 0) {
            texBrushPosY -= texY;
            height += texY;
            texY = 0;
        }

        if (texX + width > texWidth) {
            width = texWidth - texX;
        }
        if (texY + height > texHeight) {
            height = texHeight - texY;
        }
        for (int i = 0; i < width; i++) {
            for (int j = 0; j < height; j++) {
                int newX = texX + i;
                int newY = texY + j;

                // Pixels already holding the colour are left alone. Passing tex as null updates
                // only the array.
                if (overTextureColor != texPixels[(newY * texWidth) + newX]) {
                    texPixels[(newY * texWidth) + newX] = overTextureColor;
                    if (tex != null) {
                        tex.SetPixel(newX, newY, texPixels[(newY * texWidth) + newX]);
                    }
                }
            }
        }
    }
}
