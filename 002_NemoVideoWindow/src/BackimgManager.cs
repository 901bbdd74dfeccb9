/*
 * Builds one shared cache of status and window-button bitmaps, grouped by ImageID and keyed inside
 * each group by pixel width, and fills it once when the singleton is created. Callers pass an ID
 * and a target size; GetBitmapImage walks that ID's group, picks a bitmap by a width-ratio test
 * and converts it through an in-memory stream into a frozen WPF BitmapImage. Private helpers draw
 * centered text or a centered image onto a clone of a bitmap, so the cached originals are never
 * painted on. A separate static calculator picks the row and column counts of a near-square grid
 * for a tile count. Most methods catch exceptions, log them through LogHelper and return an empty
 * or placeholder image instead of throwing.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;

namespace NemoVideoWindow
{
    /// <summary>
    /// Singleton image cache; the private constructor means the only instance is the one held in
    /// the static field _instance.
    /// </summary>
    public class BackimgManager
    {
        /// <summary>
        /// Outer key is the image kind, inner key is the bitmap's own width in pixels. The size
        /// lookups return the first inner entry that passes a width test while enumerating, so the
        /// enumeration order of each inner dictionary decides which size wins.
        /// </summary>
        private Dictionary<ImageID, Dictionary<int, System.Drawing.Bitmap>> m_mapIDImages = new Dictionary<ImageID, Dictionary<int, System.Drawing.Bitmap>>();//方便后续扩展
        /// <summary>
        /// Returns the instance built by the static field initializer; nothing is created lazily
        /// here and there is no locking.
        /// </summary>
        public static BackimgManager Instance()
        {
            return _instance;
        }
        /// <summary>
        /// Loads every image group eagerly, so the whole resource set is read when the type is
        /// first used.
        /// </summary>
        private BackimgManager()
        {
            InitialImageResuorce();
        }
        /// <summary>
        /// Fills m_mapIDImages group by group inside one try block. The collection initializers
        /// call Add, so two resources of the same width in one group throw ArgumentException. Any
        /// exception stops loading at that point, and that group and every group after it are
        /// missing from the map. For those IDs GetBitmapImage then returns an empty BitmapImage.
        /// </summary>
        private void InitialImageResuorce()
        {
            try
            {
                // Sixteen offline images, each keyed by its own width so a caller's requested size
                // can be matched against them.
                Dictionary<int, System.Drawing.Bitmap> images_offline = new Dictionary<int, System.Drawing.Bitmap>()
                {
                    {Resource1.offline1.Width, Resource1.offline1},
                    {Resource1.offline2.Width, Resource1.offline2},
                    {Resource1.offline3.Width, Resource1.offline3},
                    {Resource1.offline4.Width, Resource1.offline4},
                    {Resource1.offline5.Width, Resource1.offline5},
                    {Resource1.offline6.Width, Resource1.offline6},
                    {Resource1.offline7.Width, Resource1.offline7},
                    {Resource1.offline8.Width, Resource1.offline8},
                    {Resource1.offline9.Width, Resource1.offline9},
                    {Resource1.offline10.Width, Resource1.offline10},
                    {Resource1.offline11.Width, Resource1.offline11},
                    {Resource1.offline12.Width, Resource1.offline12},
                    {Resource1.offline13.Width, Resource1.offline13},
                    {Resource1.offline14.Width, Resource1.offline14},
                    {Resource1.offline15.Width, Resource1.offline15},
                    {Resource1.offline16.Width, Resource1.offline16}
                };
                // Each ImageID is added exactly once; adding the same ID a second time would throw
                // and end loading.
                m_mapIDImages.Add(ImageID.ImageOffLine, images_offline);

                Dictionary<int, System.Drawing.Bitmap> images_camera_closed = new Dictionary<int, System.Drawing.Bitmap>()
                {
                    {Resource1.camera_closed1.Width, Resource1.camera_closed1},
                    {Resource1.camera_closed2.Width, Resource1.camera_closed2},
                    {Resource1.camera_closed3.Width, Resource1.camera_closed3},
                    {Resource1.camera_closed4.Width, Resource1.camera_closed4},
                    {Resource1.camera_closed5.Width, Resource1.camera_closed5},
                    {Resource1.camera_closed6.Width, Resource1.camera_closed6},
                    {Resource1.camera_closed7.Width, Resource1.camera_closed7},
                    {Resource1.camera_closed8.Width, Resource1.camera_closed8},
                    {Resource1.camera_closed9.Width, Resource1.camera_closed9},
                    {Resource1.camera_closed10.Width, Resource1.camera_closed10},
                    {Resource1.camera_closed11.Width, Resource1.camera_closed11},
                    {Resource1.camera_closed12.Width, Resource1.camera_closed12},
                    {Resource1.camera_closed13.Width, Resource1.camera_closed13},
                    {Resource1.camera_closed14.Width, Resource1.camera_closed14},
                    {Resource1.camera_closed15.Width, Resource1.camera_closed15},
                    {Resource1.camera_closed16.Width, Resource1.camera_closed16},
                };
                m_mapIDImages.Add(ImageID.ImageNoCameraClose, images_camera_closed);

                Dictionary<int, System.Drawing.Bitmap> images_camera_muted = new Dictionary<int, System.Drawing.Bitmap>()
                {
                    {Resource1.camera_muted1.Width, Resource1.camera_muted1},
                    {Resource1.camera_muted2.Width, Resource1.camera_muted2},
                    {Resource1.camera_muted3.Width, Resource1.camera_muted3},
                    {Resource1.camera_muted4.Width, Resource1.camera_muted4},
                    {Resource1.camera_muted5.Width, Resource1.camera_muted5},
                    {Resource1.camera_muted6.Width, Resource1.camera_muted6},
                    {Resource1.camera_muted7.Width, Resource1.camera_muted7},
                    {Resource1.camera_muted8.Width, Resource1.camera_muted8},
                    {Resource1.camera_muted9.Width, Resource1.camera_muted9},
                    {Resource1.camera_muted10.Width, Resource1.camera_muted10},
                    {Resource1.camera_muted11.Width, Resource1.camera_muted11},
                    {Resource1.camera_muted12.Width, Resource1.camera_muted12},
                    {Resource1.camera_muted13.Width, Resource1.camera_muted13},
                    {Resource1.camera_muted14.Width, Resource1.camera_muted14},
                    {Resource1.camera_muted15.Width, Resource1.camera_muted15},
                    {Resource1.camera_muted16.Width, Resource1.camera_muted16},
                };
                m_mapIDImages.Add(ImageID.ImageNoCameraMuted, images_camera_muted);

                // Single-entry groups: whatever size is requested, the lookup ends on this one
                // bitmap, since it is both the first and the last entry.
                Dictionary<int, System.Drawing.Bitmap> images_mic_mute = new Dictionary<int, System.Drawing.Bitmap>()
                {
                    {Resource1.mic_mute.Width, Resource1.mic_mute},
                };
                m_mapIDImages.Add(ImageID.ImageMicMute, images_mic_mute);

                Dictionary<int, System.Drawing.Bitmap> images_mic_speaking = new Dictionary<int, System.Drawing.Bitmap>()
                {
                    {Resource1.speaking.Width, Resource1.speaking},
                };
                m_mapIDImages.Add(ImageID.ImageSpeaking, images_mic_speaking);

                // Loading images use the same sixteen-size, width-keyed layout as the offline
                // group.
                Dictionary<int, System.Drawing.Bitmap> images_loading = new Dictionary<int, System.Drawing.Bitmap>()
                {
                    {Resource1.loading1.Width, Resource1.loading1},
                    {Resource1.loading2.Width, Resource1.loading2},
                    {Resource1.loading3.Width, Resource1.loading3},
                    {Resource1.loading4.Width, Resource1.loading4},
                    {Resource1.loading5.Width, Resource1.loading5},
                    {Resource1.loading6.Width, Resource1.loading6},
                    {Resource1.loading7.Width, Resource1.loading7},
                    {Resource1.loading8.Width, Resource1.loading8},
                    {Resource1.loading9.Width, Resource1.loading9},
                    {Resource1.loading10.Width, Resource1.loading10},
                    {Resource1.loading11.Width, Resource1.loading11},
                    {Resource1.loading12.Width, Resource1.loading12},
                    {Resource1.loading13.Width, Resource1.loading13},
                    {Resource1.loading14.Width, Resource1.loading14},
                    {Resource1.loading15.Width, Resource1.loading15},
                    {Resource1.loading16.Width, Resource1.loading16},
                };
                m_mapIDImages.Add(ImageID.ImageLoading, images_loading);

                Dictionary<int, System.Drawing.Bitmap> images_leave = new Dictionary<int, System.Drawing.Bitmap>()
                {
                    {Resource1.leave1.Width, Resource1.leave1},
                    {Resource1.leave2.Width, Resource1.leave2},
                    {Resource1.leave3.Width, Resource1.leave3},
                    {Resource1.leave4.Width, Resource1.leave4},
                    {Resource1.leave5.Width, Resource1.leave5},
                    {Resource1.leave6.Width, Resource1.leave6},
                    {Resource1.leave7.Width, Resource1.leave7},
                    {Resource1.leave8.Width, Resource1.leave8},
                    {Resource1.leave9.Width, Resource1.leave9},
                    {Resource1.leave10.Width, Resource1.leave10},
                    {Resource1.leave11.Width, Resource1.leave11},
                    {Resource1.leave12.Width, Resource1.leave12},
                    {Resource1.leave13.Width, Resource1.leave13},
                    {Resource1.leave14.Width, Resource1.leave14},
                    {Resource1.leave15.Width, Resource1.leave15},
                    {Resource1.leave16.Width, Resource1.leave16},
                };
                m_mapIDImages.Add(ImageID.ImageLeave, images_leave);

                Dictionary<int, System.Drawing.Bitmap> images_phone_in = new Dictionary<int, System.Drawing.Bitmap>()
                {
                    {Resource1.phoneIn1.Width, Resource1.phoneIn1},
                    {Resource1.phoneIn2.Width, Resource1.phoneIn2},
                    {Resource1.phoneIn3.Width, Resource1.phoneIn3},
                    {Resource1.phoneIn4.Width, Resource1.phoneIn4},
                    {Resource1.phoneIn5.Width, Resource1.phoneIn5},
                    {Resource1.phoneIn6.Width, Resource1.phoneIn6},
                    {Resource1.phoneIn7.Width, Resource1.phoneIn7},
                    {Resource1.phoneIn8.Width, Resource1.phoneIn8},
                    {Resource1.phoneIn9.Width, Resource1.phoneIn9},
                    {Resource1.phoneIn10.Width, Resource1.phoneIn10},
                    {Resource1.phoneIn11.Width, Resource1.phoneIn11},
                    {Resource1.phoneIn12.Width, Resource1.phoneIn12},
                    {Resource1.phoneIn13.Width, Resource1.phoneIn13},
                    {Resource1.phoneIn14.Width, Resource1.phoneIn14},
                    {Resource1.phoneIn15.Width, Resource1.phoneIn15},
                    {Resource1.phoneIn16.Width, Resource1.phoneIn16},
                };
                m_mapIDImages.Add(ImageID.ImagePhoneIn, images_phone_in);

                // The close, max, min and revert button groups each hold one image per state
                // (disable, normal, hover, press), so they are never chosen by size.
                Dictionary<int, System.Drawing.Bitmap> images_close_disable = new Dictionary<int, System.Drawing.Bitmap>()
                {
                    {Resource1.close_disable.Width, Resource1.close_disable},
                };
                m_mapIDImages.Add(ImageID.ImageCloseDisable, images_close_disable);

                Dictionary<int, System.Drawing.Bitmap> images_close_normal = new Dictionary<int, System.Drawing.Bitmap>()
                {
                    {Resource1.close_normal.Width, Resource1.close_normal},
                };
                m_mapIDImages.Add(ImageID.ImageCloseNormal, images_close_normal);

                Dictionary<int, System.Drawing.Bitmap> images_close_hover = new Dictionary<int, System.Drawing.Bitmap>()
                {
                    {Resource1.close_hover.Width, Resource1.close_hover},
                };
                m_mapIDImages.Add(ImageID.ImageCloseHover, images_close_hover);

                Dictionary<int, System.Drawing.Bitmap> images_close_press = new Dictionary<int, System.Drawing.Bitmap>()
                {
                    {Resource1.close_press.Width, Resource1.close_press},
                };
                m_mapIDImages.Add(ImageID.ImageClosePress, images_close_press);

                Dictionary<int, System.Drawing.Bitmap> images_max_disable = new Dictionary<int, System.Drawing.Bitmap>()
                {
                    {Resource1.max_disable.Width, Resource1.max_disable},
                };
                m_mapIDImages.Add(ImageID.ImageMaxDisable, images_max_disable);

                Dictionary<int, System.Drawing.Bitmap> images_max_normal = new Dictionary<int, System.Drawing.Bitmap>()
                {
                    {Resource1.max_normal.Width, Resource1.max_normal},
                };
                m_mapIDImages.Add(ImageID.ImageMaxNormal, images_max_normal);

                Dictionary<int, System.Drawing.Bitmap> images_max_hover = new Dictionary<int, System.Drawing.Bitmap>()
                {
                    {Resource1.max_hover.Width, Resource1.max_hover},
                };
                m_mapIDImages.Add(ImageID.ImageMaxHover, images_max_hover);

                Dictionary<int, System.Drawing.Bitmap> images_max_press = new Dictionary<int, System.Drawing.Bitmap>()
                {
                    {Resource1.max_press.Width, Resource1.max_press},
                };
                m_mapIDImages.Add(ImageID.ImageMaxPress, images_max_press);

                Dictionary<int, System.Drawing.Bitmap> images_min_disable = new Dictionary<int, System.Drawing.Bitmap>()
                {
                    {Resource1.min_disable.Width, Resource1.min_disable},
                };
                m_mapIDImages.Add(ImageID.ImageMinDisable, images_min_disable);

                Dictionary<int, System.Drawing.Bitmap> images_min_normal = new Dictionary<int, System.Drawing.Bitmap>()
                {
                    {Resource1.min_normal.Width, Resource1.min_normal},
                };
                m_mapIDImages.Add(ImageID.ImageMinNormal, images_min_normal);

                Dictionary<int, System.Drawing.Bitmap> images_min_hover = new Dictionary<int, System.Drawing.Bitmap>()
                {
                    {Resource1.min_hover.Width, Resource1.min_hover},
                };
                m_mapIDImages.Add(ImageID.ImageMinHover, images_min_hover);

                Dictionary<int, System.Drawing.Bitmap> images_min_press = new Dictionary<int, System.Drawing.Bitmap>()
                {
                    {Resource1.min_press.Width, Resource1.min_press},
                };
                m_mapIDImages.Add(ImageID.ImageMinPress, images_min_press);

                Dictionary<int, System.Drawing.Bitmap> images_revert_disable = new Dictionary<int, System.Drawing.Bitmap>()
                {
                    {Resource1.revert_disable.Width, Resource1.revert_disable},
                };
                m_mapIDImages.Add(ImageID.ImageRevertDisable, images_revert_disable);

                Dictionary<int, System.Drawing.Bitmap> images_revert_normal = new Dictionary<int, System.Drawing.Bitmap>()
                {
                    {Resource1.revert_normal.Width, Resource1.revert_normal},
                };
                m_mapIDImages.Add(ImageID.ImageRevertNormal, images_revert_normal);

                Dictionary<int, System.Drawing.Bitmap> images_revert_hover = new Dictionary<int, System.Drawing.Bitmap>()
                {
                    {Resource1.revert_hover.Width, Resource1.revert_hover},
                };
                m_mapIDImages.Add(ImageID.ImageRevertHover, images_revert_hover);

                Dictionary<int, System.Drawing.Bitmap> images_revert_press = new Dictionary<int, System.Drawing.Bitmap>()
                {
                    {Resource1.revert_press.Width, Resource1.revert_press},
                };
                m_mapIDImages.Add(ImageID.ImageRevertPress, images_revert_press);

                // Last group loaded, so a failure in any earlier group also leaves screen-sharing
                // images absent.
                Dictionary<int, System.Drawing.Bitmap> images_screensharing = new Dictionary<int, System.Drawing.Bitmap>()
                {
                    {Resource1.screensharing1.Width, Resource1.screensharing1},
                    {Resource1.screensharing2.Width, Resource1.screensharing2},
                    {Resource1.screensharing3.Width, Resource1.screensharing3},
                    {Resource1.screensharing4.Width, Resource1.screensharing4},
                    {Resource1.screensharing5.Width, Resource1.screensharing5},
                    {Resource1.screensharing6.Width, Resource1.screensharing6},
                    {Resource1.screensharing7.Width, Resource1.screensharing7},
                    {Resource1.screensharing8.Width, Resource1.screensharing8},
                    {Resource1.screensharing9.Width, Resource1.screensharing9},
                    {Resource1.screensharing10.Width, Resource1.screensharing10},
                    {Resource1.screensharing11.Width, Resource1.screensharing11},
                    {Resource1.screensharing12.Width, Resource1.screensharing12},
                    {Resource1.screensharing13.Width, Resource1.screensharing13},
                    {Resource1.screensharing14.Width, Resource1.screensharing14},
                    {Resource1.screensharing15.Width, Resource1.screensharing15},
                    {Resource1.screensharing16.Width, Resource1.screensharing16},
                };
                m_mapIDImages.Add(ImageID.ImageScreenSharing, images_screensharing);
            }
            catch (System.Exception ex)
            {
                // The error is logged and swallowed, so the constructor still finishes with
                // whatever groups were added before the failure.
                LogHelper.Instance().WriteError(ex.ToString());
            }
        }

        /// <summary>
        /// Returns the first entry whose width divided by nSize is above 0.9, allowing an image up
        /// to 10% narrower than requested. Example: widths enumerated as 100, 150, 190, 240 with
        /// nSize 200 give ratios 0.5, 0.75, 0.95, so 190 is returned. If no entry passes, the last
        /// one enumerated is used. With nSize 0 the double division gives +Infinity, so the first
        /// entry wins; with a negative nSize no ratio passes and the last entry is used.
        /// </summary>
        public System.Windows.Media.Imaging.BitmapImage GetBitmapImage(ImageID imageID, int nSize)
        {
            try
            {
                // An unknown ID skips the lookup and falls through to the empty BitmapImage below.
                if(m_mapIDImages.ContainsKey(imageID))
                {
                    // Starts as a default pair with a null bitmap; it stays that way only if the
                    // group is empty, which none of the loaded groups are.
                    KeyValuePair<int, System.Drawing.Bitmap> bitMap = new KeyValuePair<int, Bitmap>();
                    foreach(KeyValuePair<int,System.Drawing.Bitmap> item in m_mapIDImages[imageID])
                    {
                        // Kept after every step so that, after the loop, it holds the last entry
                        // enumerated as the fallback.
                        bitMap = item;
                        if((double)item.Key/nSize>0.9)
                        {
                            return BitmapToBitmapImage(item.Value);
                        }
                    }
                    // No width reached 90% of nSize, so the last enumerated bitmap is converted
                    // instead.
                    return BitmapToBitmapImage(bitMap.Value);
                }
            }
            catch (System.Exception ex)
            {
                LogHelper.Instance().WriteError(ex.ToString());
            }
            // Reached for an unknown ID or after an exception: a BitmapImage that was never
            // initialized and has no source.
            return new System.Windows.Media.Imaging.BitmapImage();
        }
        /// <summary>
        /// Same walk as GetBitmapImage but with a stricter test: the first width strictly greater
        /// than nSize. Example: widths 100, 200, 300 with nSize 200 return 300, because 200 is not
        /// greater than 200. The cached Bitmap object itself is returned, so anything drawn on it
        /// changes the shared cache; the drawing helpers work on DeepClone copies for this reason.
        /// </summary>
        private System.Drawing.Bitmap GetBitmap(ImageID imageID, int nSize)
        {
            try
            {
                if (m_mapIDImages.ContainsKey(imageID))
                {
                    KeyValuePair<int, System.Drawing.Bitmap> bitMap = new KeyValuePair<int, Bitmap>();
                    foreach (KeyValuePair<int, System.Drawing.Bitmap> item in m_mapIDImages[imageID])
                    {
                        bitMap = item;
                        if (item.Key > nSize)
                        {
                            return item.Value;
                        }
                    }
                    return bitMap.Value;
                }
            }
            catch (System.Exception ex)
            {
                LogHelper.Instance().WriteError(ex.ToString());
            }
            // Placeholder for an unknown ID or a failure: a blank 10x10 bitmap.
            return new System.Drawing.Bitmap(10,10);
        }

        /// <summary>
        /// Converts a GDI+ bitmap to a WPF image by encoding it into memory in its own format and
        /// decoding it again.
        /// </summary>
        private System.Windows.Media.Imaging.BitmapImage BitmapToBitmapImage(System.Drawing.Bitmap bitmap)
        {
            System.Windows.Media.Imaging.BitmapImage bitMapImage = new System.Windows.Media.Imaging.BitmapImage();
            try
            {
                using (MemoryStream ms = new MemoryStream())
                {
                    // Encodes with the bitmap's original format. A bitmap built in memory, such as
                    // the 10x10 placeholders, reports MemoryBmp here, which GDI+ has no encoder
                    // for, so Save throws and the catch branch runs.
                    bitmap.Save(ms, bitmap.RawFormat);
                    // Save leaves the stream position at the end; without rewinding, the decoder
                    // would find no data.
                    ms.Position = 0;
                    bitMapImage.BeginInit();
                    bitMapImage.StreamSource = ms;
                    // OnLoad decodes the whole image during EndInit, so the image no longer needs
                    // the stream once the using block disposes it.
                    bitMapImage.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
                    bitMapImage.EndInit();
                    // Freezing makes the image read-only, which lets WPF use it on threads other
                    // than the one that created it.
                    bitMapImage.Freeze();
                }
            }
            catch(System.Exception ex)
            {
                // The same BitmapImage object is still returned after a failure, possibly
                // half-initialized or never initialized.
                LogHelper.Instance().WriteError(ex.ToString());
            }
            return bitMapImage;
        }

        /// <summary>
        /// Draws strText centered on a copy of background and returns the copy. The size is
        /// measured on a throwaway 1x1 surface with a right-to-left format and a 500-pixel layout
        /// width, so longer text wraps when measured. Example: a 320x180 background and text
        /// measured at 120.6x24.3 truncate to 120x24, giving the position ((320-120)/2, (180-24)/2)
        /// = (100, 78). Text wider or taller than the background gives negative offsets, so it is
        /// clipped on both sides.
        /// </summary>
        private System.Drawing.Bitmap DrawStatusTextToImage(System.Drawing.Bitmap background, string strText, int nFontSize, System.Drawing.Color clFontColor, string strFontName)
        {
            try
            {
                // Works on a clone so the cached bitmap passed in stays unchanged.
                System.Drawing.Bitmap resultBMP = DeepClone(background);
                using(System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(resultBMP))
                {
                    using System.Drawing.StringFormat sf = new System.Drawing.StringFormat(System.Drawing.StringFormatFlags.DirectionRightToLeft); 
                    using System.Drawing.Font font = new System.Drawing.Font(strFontName, nFontSize);
                    // Scratch surface used only for MeasureString; it is disposed before the text
                    // is drawn.
                    System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(1, 1);
                    var g1 = System.Drawing.Graphics.FromImage(bitmap);
                    // 500 is the maximum layout width in pixels, so the measured height grows when
                    // the text wraps.
                    var sizef = g1.MeasureString(strText, font, 500, sf);
                    int nWidth = (int)sizef.Width;
                    int nHeight = (int)sizef.Height;
                    int nPosX = (resultBMP.Width - nWidth) / 2;
                    int nPosY = (resultBMP.Height - nHeight) / 2;
                    bitmap.Dispose();
                    g1.Dispose();
                    using System.Drawing.SolidBrush brush = new System.Drawing.SolidBrush(clFontColor);
                    g.DrawString(strText, font, brush, new System.Drawing.Point(nPosX, nPosY));
                }
                return resultBMP;
            }
            catch(System.Exception ex)
            {
                // A failure in font creation, measuring or drawing is logged here.
                LogHelper.Instance().WriteError(ex.ToString());
            }
            // On error the caller gets a blank 10x10 bitmap, not the background.
            return new System.Drawing.Bitmap(10, 10);
        }

        /// <summary>
        /// Paints fontground at its own pixel size, centered on a clone of background, with no
        /// scaling. Example: a 400x300 background and a 100x80 foreground give the offset (150,
        /// 110). A foreground larger than the background gets negative offsets and is cropped
        /// evenly on each side.
        /// </summary>
        private System.Drawing.Bitmap ImageOverlapping(System.Drawing.Bitmap background, System.Drawing.Bitmap fontground)
        {
            try
            {
                // An empty size on either image raises an exception that this method's own catch
                // handles, so it ends with the original background returned.
                if (background.Size.IsEmpty || fontground.Size.IsEmpty)
                {
                    throw new ArgumentException("size error");
                }

                System.Drawing.Bitmap resultBMP = DeepClone(background);
                using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(resultBMP))
                {
                    int posX = (resultBMP.Width - fontground.Width) / 2;
                    int posY = (resultBMP.Height - fontground.Height) / 2;
                    // The source rectangle is the whole foreground and the destination has the
                    // same size, so the pixels are copied 1:1 at the centered offset.
                    g.DrawImage(fontground, new System.Drawing.Rectangle(posX, posY, fontground.Width, fontground.Height), new System.Drawing.Rectangle(0, 0, fontground.Width,
                                              fontground.Height), GraphicsUnit.Pixel);

                }
                return resultBMP;
            }
            catch (System.Exception ex)
            {
                LogHelper.Instance().WriteError(ex.ToString());
            }
            // Returns the caller's own background instance, not a copy, so callers cannot rely on
            // getting a fresh bitmap on every path.
            return background;
        }

        /// <summary>
        /// Returns Image.Clone cast back to Bitmap. There is no try block, so a null argument
        /// throws NullReferenceException to the caller; both drawing helpers call it inside their
        /// own catch.
        /// </summary>
        public System.Drawing.Bitmap DeepClone(System.Drawing.Bitmap bitmap)
        {
            return (System.Drawing.Bitmap)bitmap.Clone();
        }

        /// <summary>
        /// Runs during type initialization, before Instance can return it. Loading errors are
        /// caught inside the constructor, so the instance is still created, possibly with fewer
        /// groups.
        /// </summary>
        private static BackimgManager _instance = new BackimgManager();

    }

    //计算MxN的模式的行列数
    public class MxNModeRowColumnCalculator
    {
        /// <summary>
        /// Columns are ceil(sqrt(n)) and rows are ceil(n / columns), giving a grid that is as
        /// square as possible and never taller than it is wide. Examples: 5 gives 3 columns and 2
        /// rows, 10 gives 4 columns and 3 rows, 16 gives 4 by 4. Results are returned through the
        /// ref parameters.
        /// </summary>
        public static bool CalMxNModeRowColumn(int nCount, ref int nRow, ref int nColumn)
        {
            try
            {
                // Zero or a negative count is treated as one tile, giving a 1x1 grid.
                if (nCount < 1)
                {
                    nCount = 1;
                }
                double n = Math.Ceiling(Math.Sqrt(nCount));
                nColumn = Convert.ToInt32(n);
                // Integer division plus the remainder check below together form a ceiling: 10 / 4
                // = 2 with remainder 2, so rows become 3.
                nRow = nCount / nColumn;
                if (nCount % nColumn > 0)
                {
                    nRow = nRow + 1;
                }
                return true;
            }
            catch (System.Exception ex)
            {
                LogHelper.Instance().WriteError(ex.ToString());
                // False only when an exception was caught; the ref values may then be unset or
                // only partly updated.
                return false;
            }
        }
    }
}
