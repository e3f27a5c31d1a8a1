/*
 * Replaces every pixel of a byte image with a value chosen from its square neighbourhood of the
 * given radius: the minimum, the maximum, the median, or a randomly picked neighbour. Work reads
 * the radius and method tokens and hands them to CalculateResult. CalculateResult allocates the
 * output buffer, dispatches to one routine and traces how many milliseconds it took. The min, max
 * and median routines scan the full (2r+1)² window directly from the raw array wherever it fits
 * inside the image. For pixels within radius of an edge, they call the matrix's own Min, Max or
 * Median. Not-set inputs give a not-set output, while a null image is passed on as a null value.
 */
using System;
using System.Diagnostics;
using SoltaNor.Core;
using SoltaNor.Types.Base;
using SoltaNor.Ext.Visual;
using SoltaNor.Lib.Properties;

namespace SoltaNor.Lib.Imaging {

    [StaticNodeInfo(typeof(NNeighbourSelect), "GetNodeInfo")]
    public class NNeighbourSelect:VisualNode {

        #region ---- Constants ----

            /// <summary>
            /// Default radius, giving a 3x3 window when no radius is set.
            /// </summary>
            private const int DEF_RADIUS = 1;

            /// <summary>
            /// Fallback method when the method token has no value. OnInitPortDefaults seeds the
            /// port with Random directly.
            /// </summary>
            private const NeighbourMethod DEF_METHOD = NeighbourMethod.Random;

        #endregion

        #region ---- NodeInfo ----

            public static NodeInfoAttribute GetNodeInfo() {
                return new NodeInfoAttribute(Resources.NNeighbourSelect_Caption, 
                                                Resources.Group_Imaging, 
                                                Resources.NNeighbourSelect_Description);
            }

        #endregion

        #region ---- Ports ----

            private readonly InPort radiusIP;

            private readonly InPort methodIP;

            private readonly InPort srcIP;

            private readonly OutPort resOP;

        #endregion

        #region ---- Construction ----

            //Constructor    
            public NNeighbourSelect()
                : base(true, false) {
                methodIP = new InPort(this, "method", typeof(NeighbourMethod));
                radiusIP = new InPort(this, "radius", typeof(int));
                //
                srcIP = new InPort(this, "source", typeof(Matrix<byte>));
                //
                resOP = new OutPort(this, "result", typeof(Matrix<byte>));
                //
                AttachExtension(new InPortPersistenceExt());
            }

        #endregion

        #region ---- INode interface ----

            public override void OnInitPortDefaults() {
                base.OnInitPortDefaults();
                // Writes the starting tokens for the two parameter ports.
                methodIP.UpdateToken(new Token(NeighbourMethod.Random));
                radiusIP.UpdateToken(new Token(DEF_RADIUS));
            }

            protected override void InitVisualization(NodeVisualization nVis) {
                methodIP.AttachExtension(new PortVisualization(PortOrientation.BOTTOM, 1));
                radiusIP.AttachExtension(new PortVisualization(PortOrientation.BOTTOM, 2));
            }

            public override void Work(TokenSet ts) {
                var state = ts.MinTokenState;
                var srcT = ts[srcIP];
                
                // The image is only read when every input of the set has a value.
                if(state != TokenState.NotSet) {
                    var src = srcT.GetValue<Matrix<byte>>(null);
                    
                    if(src != null) {
                        var radiusT = ts[radiusIP];
                        // Radius and method are only read when there is an image to filter.
                        var radius = radiusT.GetValue(DEF_RADIUS);
                        var method = ts[methodIP].GetValue(DEF_METHOD);
                        resOP.UpdateToken(CalculateResult(src, radius, method), state, srcT.Stream, srcT.Index);
                    } else {
                        // A null image is forwarded as a null value rather than as a not-set
                        // token, and no state argument is passed.
                        resOP.UpdateToken(null, srcT.Stream, srcT.Index);
                    }
                } else {
                    resOP.UpdateTokenNotSet(srcT.Stream, srcT.Index);
                }
            }

        #endregion

        #region ---- Helpers ----

            private Matrix<byte> CalculateResult(Matrix<byte> source, int radius, NeighbourMethod method) {
                int width = source.Width;
                int height = source.Height;
                // The output has the source size and starts at 0. The chosen routine writes every
                // pixel through buf.
                Matrix<byte> res = new Matrix<byte>(width, height, 0);
                byte[,] buf = (byte[,])res;
                Stopwatch sw = new Stopwatch();
                sw.Start();
                // A method outside these five cases leaves the buffer at its zero fill.
                switch(method) {
                    case NeighbourMethod.Median : Median2(source, buf, radius); break;
                    case NeighbourMethod.Minimum : Minimum2(source, buf, radius); break;
                    case NeighbourMethod.Maximum : Maximum2(source, buf, radius); break;
                    case NeighbourMethod.Random : Random2(source, buf, radius); break;
                    case NeighbourMethod.RandomSlow : Random1(source, buf, radius); break;
                }
                sw.Stop();
                // Reports the time spent in the chosen routine, in milliseconds.
                TraceInfo(0, "Verbrauchte Zeit: {0}", sw.ElapsedMilliseconds);
                return res;
            }

            //--------------------------------------------------- Randomization

                //Very slow
                private static void Random1(Matrix<byte> source, byte[,] res, int radius) {
                    // Picks, for each pixel, the value of a randomly offset pixel, drawing two new
                    // offsets from the generator per pixel.
                    int width = source.Width;
                    int height = source.Height;
                    byte[,] inMat = (byte[,])source;
                    // Seeded with the millisecond part of the clock, a value from 0 to 999, so
                    // calls with the same millisecond value produce the same offsets.
                    Random r = new Random(DateTime.Now.Millisecond);
                    for(int y = 0; y < height; y++) {
                        for(int x = 0; x < width; x++) {
                            // Random.Next excludes its upper bound, so each offset lies in
                            // -radius..radius-1. With radius 2, a pixel draws from rows y-2 to
                            // y+1. Coordinates outside the image are clamped to the nearest edge,
                            // so edge pixels are picked more often. Radius 0 always yields offset
                            // 0, which copies the image.
                            int random_y = y + r.Next(-radius, radius); if(random_y < 0) { random_y = 0; }; if(random_y >= height) { random_y = height - 1; }
                            int random_x = x + r.Next(-radius, radius); if(random_x < 0) { random_x = 0; }; if(random_x >= width) { random_x = width - 1; }
                            res[x, y] = inMat[random_x, random_y];        
                        }
                    }
                }

                /// <summary>
                /// Makes the same kind of selection as Random1. It draws 7 * 111 = 777 offsets
                /// once, then cycles through them two per pixel, y first and then x, instead of
                /// calling the generator for every pixel.
                /// </summary>
                private static void Random2(Matrix<byte> source, byte[,] res, int radius) {
                    int width = source.Width;
                    int height = source.Height;
                    byte[,] inMat = (byte[,])source;
                    Random r = new Random(DateTime.Now.Millisecond);
                    //define some arround constants
                    int[] c = new int[7 * 111];
                    // Table offsets have Random1's range of -radius..radius-1.
                    for(int k = 0; k < c.Length; k++) {
                        c[k] = r.Next(-radius, radius);
                    }
                    // Shared read position into the offset table. It runs across the whole image
                    // and is not reset per row.
                    int cIndex = 0;
                    for(int y = 0; y < height; y++) {
                        for(int x = 0; x < width; x++) {
                            // cIndex wraps to 0 right after a read that reaches the end of the
                            // table. Because 777 is odd, a value used as a y offset in one pass is
                            // used as an x offset in the next, so the x and y pairings shift as
                            // the image is scanned.
                            int random_y = y + c[cIndex++]; if(cIndex >= c.Length) { cIndex = 0; }; if(random_y < 0) { random_y = 0; }; if(random_y >= height) { random_y = height - 1; }
                            int random_x = x + c[cIndex++]; if(cIndex >= c.Length) { cIndex = 0; }; if(random_x < 0) { random_x = 0; }; if(random_x >= width) { random_x = width - 1; }
                            res[x, y] = inMat[random_x, random_y];
                        }
                    }
                }

            //--------------------------------------------------- Filters

            //-- Min filter
                //Very slow
                private static void Minimum1(Matrix<byte> source, byte[,] res, int radius) {
                    int width = source.Width;
                    int height = source.Height;
                    for(int y = 0; y < height; y++) {
                        for(int x = 0; x < width; x++) {
                            res[x, y] = source.Min(radius, new int[] { x, y });
                        }
                    }
                }

                //Too fast
                private static void Minimum2(Matrix<byte> source, byte[,] res, int radius) {
                    int width = source.Width;
                    int height = source.Height;
                    byte[,] srcMat = (byte[,])source;
                    // ey and ex are the exclusive ends of the inner area, where the whole window
                    // lies inside the image. With width 5 and radius 1, inner x runs from 1 to 3.
                    int ey = height - radius;
                    int ex = width - radius;
                    //handle inner area
                    for(int y = radius; y < ey; y++) {
                        for(int x = radius; x < ex; x++) {
                            int sy = y - radius;
                            // fy and fx are exclusive window ends, so the window spans 2 * radius
                            // + 1 pixels in each direction.
                            int fy = y + radius + 1;
                            int sx = x - radius;
                            int fx = x + radius + 1;
                            // Starts at 255, the largest byte, so any pixel in the window can
                            // lower it.
                            byte b = 255;
                            for(int ny = sy; ny < fy; ny++) {
                                for(int nx = sx; nx < fx; nx++) {
                                    byte c = srcMat[nx, ny];
                                    if(c < b) {
                                        b = c;
                                    }
                                }
                            }
                            res[x, y] = b;
                        }
                    }
                    //handle boundaries                    
                    for(int x = 0; x < width; x++) {
                        for(int y = 0; y < radius; y++) {
                            res[x, y] = source.Min(radius, new int[] { x, y });
                        }
                        for(int y = height - radius; y < height; y++) {
                            res[x, y] = source.Min(radius, new int[] { x, y });
                        }
                    }
                    for(int y = radius; y < height - radius; y++) {
                        for(int x = 0; x < radius; x++) {
                            res[x, y] = source.Min(radius, new int[] { x, y });
                        }
                        for(int x = width - radius; x < width; x++) {
                            res[x, y] = source.Min(radius, new int[] { x, y });
                        }
                    }
                }

            //-- Median                
                private static void Median1(Matrix<byte> source, byte[,] res, int radius) {
                    int width = source.Width;
                    int height = source.Height;
                    for(int y = 0; y < height; y++) {
                        for(int x = 0; x < width; x++) {
                            res[x, y] = source.Median(radius, x, y);
                        }
                    }
                }

                private static void Median2(Matrix<byte> source, byte[,] res, int radius) {
                    int width = source.Width;
                    int height = source.Height;
                    // Median2 fills inner pixels by sorting the raw window and edge pixels through
                    // source.Median.
                    byte[,] srcMat = (byte[,])source;
                    int ey = height - radius;
                    int ex = width - radius;
                    // r is the window side length. Radius 1 gives r = 3, a 9-value buffer and a
                    // medianIndex of 4, the fifth smallest value after sorting.
                    int r = radius*2+1;
                    // One buffer serves every inner pixel. Each window fills all r * r slots
                    // before sorting, so no values from the previous window survive.
                    byte[] neighbours = new byte[r*r];
                    int medianIndex = (r*r)/2;
                    //handle inner area
                    for(int y = radius; y < ey; y++) {
                        for(int x = radius; x < ex; x++) {
                            int sy = y - radius;
                            int fy = y + radius + 1;
                            int sx = x - radius;
                            int fx = x + radius + 1;
                            int n=0;
                            for(int ny = sy; ny < fy; ny++) {
                                for(int nx = sx; nx < fx; nx++) {
                                    neighbours[n++] = srcMat[nx, ny];
                                }
                            }
                            // Sorts the window in ascending order, so the middle slot of the
                            // odd-sized buffer holds the median.
                            Array.Sort(neighbours);
                            res[x, y] = neighbours[medianIndex];
                        }
                    }
                    //handle boundaries                    
                    for(int x = 0; x < width; x++) {
                        for(int y = 0; y < radius; y++) {
                            res[x, y] = source.Median(radius,x, y);
                        }
                        for(int y = height - radius; y < height; y++) {
                            res[x, y] = source.Median(radius, x, y);
                        }
                    }
                    for(int y = radius; y < height - radius; y++) {
                        for(int x = 0; x < radius; x++) {
                            res[x, y] = source.Median(radius, x, y);
                        }
                        for(int x = width - radius; x < width; x++) {
                            res[x, y] = source.Median(radius, x, y);
                        }
                    }
                }

            //-- Max filter
                //Very slow
                private static void Maximum1(Matrix<byte> source, byte[,] res, int radius) {
                    int width = source.Width;
                    int height = source.Height;
                    for(int y = 0; y < height; y++) {
                        for(int x = 0; x < width; x++) {
                            res[x, y] = source.Max(radius, new int[] { x, y });
                        }
                    }
                }

                //Too fast
                private static void Maximum2(Matrix<byte> source, byte[,] res, int radius) {
                    int width = source.Width;
                    int height = source.Height;
                    // Mirrors Minimum2, with a running maximum for inner pixels and source.Max for
                    // the edge band.
                    byte[,] srcMat = (byte[,])source;
                    int ey = height - radius;
                    int ex = width - radius;
                    //handle inner area
                    for(int y = radius; y < ey; y++) {
                        for(int x = radius; x < ex; x++) {
                            int sy = y - radius;
                            int fy = y + radius + 1;
                            int sx = x - radius;
                            int fx = x + radius + 1;
                            // Starts at 0, the smallest byte, so any pixel in the window can raise
                            // it.
                            byte b = 0;
                            for(int ny = sy; ny < fy; ny++) {
                                for(int nx = sx; nx < fx; nx++) {
                                    byte c = srcMat[nx, ny];
                                    if(c > b) {
                                        b = c;
                                    }
                                }
                            }
                            res[x, y] = b;
                        }
                    }
                    //handle boundaries                    
                    for(int x = 0; x < width; x++) {
                        for(int y = 0; y < radius; y++) {
                            res[x, y] = source.Max(radius, new int[] { x, y });
                        }
                        for(int y = height - radius; y < height; y++) {
                            res[x, y] = source.Max(radius, new int[] { x, y });
                        }
                    }
                    for(int y = radius; y < height - radius; y++) {
                        for(int x = 0; x < radius; x++) {
                            res[x, y] = source.Max(radius, new int[] { x, y });
                        }
                        for(int x = width - radius; x < width; x++) {
                            res[x, y] = source.Max(radius, new int[] { x, y });
                        }
                    }
                }

        #endregion

    }

}
