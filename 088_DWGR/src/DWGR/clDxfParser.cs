/*
 * Reads a drawing file with Aspose.CAD and returns one clAcadEntity per block insert, with its
 * insertion point, its attributes, extra name/value pairs read from the DXF text, and a path to a
 * rendered thumbnail. GetAcadEnteties drives the whole flow. It first calls DwgToDxf to get a DXF
 * text copy, then loads the drawing, builds entities and renders one bitmap per distinct block
 * name. It then scans the DXF rows with GetRefHandle, GetDicHandle and GetAcadAttribute to merge
 * more attributes. Every method shares one append-only log file in the ApplicationData folder,
 * which the static constructor creates when it is missing.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Media.Imaging;
using DWGR;
using System.Reflection;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using Aspose.CAD.FileFormats.Cad.CadObjects;
using Aspose.CAD.FileFormats.Cad.CadObjects.AttEntities;
using Aspose.CAD.ImageOptions;
using Aspose.CAD.FileFormats.Cad;
using System.Security.Policy;
using System.Drawing;
using MultiLan;
using Aspose.CAD.FileFormats.Cad.CadTables;
namespace DWGR
{
	public class clDxfParser
	{
		/// <summary>
		/// DXF group codes and object type names. In DXF, 5 is the handle code and 330 is the
		/// owner-handle code; the scanning methods below match these same texts as literals.
		/// </summary>
		public const string REF_CODE = "330";

		public const string IGNORE_NAME = "GRIPLOC";

		public const string HANDLE_CODE = "5";

		public const string ATTR_NAME_CODE = "300";

		public const string DIC_REF_CODE = "360";

		public const string ATTR_VALUE_CODE = "40";

		public const string DIC_VALUE = "DICTIONARY";

		public const string XREC_VALUE = "XRECORD";

		public const string ENTITY_VALUE = "INSERT";

		public const string ACAD_DIC_VALUE = "ACAD_XDICTIONARY";

		/// <summary>
		/// Set to true by DwgToDxf when loading or saving fails. Nothing in this class sets it back
		/// to false, so once set it stays set for the rest of the process.
		/// </summary>
		public static bool NotConvertedInDXF = false;

		/// <summary>
		/// Runs once before the first use of the class. It loads the Aspose license from the
		/// embedded resource, makes sure an ApplicationData\DWGR folder exists, and makes sure the
		/// shared log file exists.
		/// </summary>
		static clDxfParser()
		{
			Assembly executingAssembly = Assembly.GetExecutingAssembly();
			Stream manifestResourceStream = executingAssembly.GetManifestResourceStream("DWGR.Aspose.Total.lic");
			Aspose.CAD.License license = new Aspose.CAD.License();
			license.SetLicense(manifestResourceStream);
			string folderPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);
			string filePath = Path.Combine(folderPath, "randomFileNameForTest.txt");
			bool flag = !Directory.Exists(Path.Combine(folderPath, "DWGR"));
			if (flag)
			{
				Directory.CreateDirectory(Path.Combine(folderPath, "DWGR"));
			}
			// Creates the file only when it is absent, so earlier log lines are kept.
			CheckAndCreateFile(filePath);
		}

		/// <summary>
		/// Returns a path whose text GetAcadEnteties later reads as DXF rows. A name ending in .dxf
		/// is returned unchanged. Anything else is loaded, hatch and wipeout entities are stripped
		/// from the block definitions, and the result is saved under a random name in the temp
		/// folder.
		/// </summary>
		public static string DwgToDxf(string filename)
		{
			string tempPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);
			string filePath = Path.Combine(tempPath, "randomFileNameForTest.txt");
			// LCase makes the test case-insensitive, so "PLAN.DXF" is returned as is without being
			// loaded.
			bool flag = Microsoft.VisualBasic.Strings.LCase(Path.GetExtension(filename)) == ".dxf";
			string result;
			if (flag)
			{
				result = filename;
			}
			else
			{
				CadImage cadImage;
				try
				{
					cadImage = (CadImage)Aspose.CAD.Image.Load(filename);
				}
				catch (Exception ex2)
				{
					ProjectData.SetProjectError(ex2);
					NotConvertedInDXF = true;
					result = filename;
					ProjectData.ClearProjectError();
					return result;
				}
				// GetRandomFileName yields something like "abc12def.xyz"; only its stem is kept,
				// and ".dxf" is added in the temp folder.
				string fileNameWithoutExtension = Path.GetFileNameWithoutExtension(Path.GetRandomFileName());
				string text = Path.Combine(Path.GetTempPath(), fileNameWithoutExtension + ".dxf");
				List<CadBaseEntity> list = new List<CadBaseEntity>();
				CadBaseEntity[] entities = cadImage.Entities;
				for (int i = 0; i < entities.Length; i++)
				{
					CadBaseEntity cadBaseEntity = entities[i];
					bool flag2 = cadBaseEntity is CadInsertObject;
					checked
					{
						// The block definition is looked up by the insert's name and its entity
						// array is replaced. Because the definition is shared, every insert of
						// that block loses its hatches and wipeouts in the saved copy.
						if (flag2)
						{
							CadInsertObject cadInsertObject = (CadInsertObject)cadBaseEntity;
							CadBlockEntity cadBlockEntity = cadImage.BlockEntities[cadInsertObject.Name];
							List<CadBaseEntity> list2 = new List<CadBaseEntity>();
							CadBaseEntity[] entities2 = cadBlockEntity.Entities;
							foreach (CadBaseEntity cadBaseEntity2 in entities2)
							{
								bool flag3 = cadBaseEntity2 is Aspose.CAD.FileFormats.Cad.CadObjects.Hatch.CadHatch || cadBaseEntity2 is Aspose.CAD.FileFormats.Cad.CadObjects.Wipeout.CadWipeout;
								if (flag3)
								{
									continue;
								}
								list2.Add(cadBaseEntity2);
							}
							cadBlockEntity.Entities = list2.ToArray();
						}
					}
				}
				using (List<CadBaseEntity>.Enumerator enumerator = list.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						CadBaseEntity item = enumerator.Current;
						cadImage.RemoveEntity(item);
					}
				}
				try
				{
					cadImage.Save(text);
				}
				catch (Exception ex3)
				{
					ProjectData.SetProjectError(ex3);
					Exception ex = ex3;
					NotConvertedInDXF = true;
					// Logs a fixed message followed by the exception's message, stack trace, inner
					// message and source.
					AddLineToFile(filePath, "Изображение не смогло преобразоваться в dxf");
					AddLineToFile(filePath, ex.Message);
					AddLineToFile(filePath, "trace: " + (string.IsNullOrEmpty(ex.StackTrace) ? string.Empty : ex.StackTrace));
					AddLineToFile(filePath, "inner: " + ((ex.InnerException == null) ? string.Empty : ex.InnerException.Message));
					AddLineToFile(filePath, "source: " + (string.IsNullOrEmpty(ex.Source) ? string.Empty : ex.Source));
					ProjectData.ClearProjectError();
				}
				result = text;
			}
			return result;
		}

		/// <summary>
		/// Encodes the WPF image as PNG into memory, reloads it as a GDI+ bitmap and wraps the
		/// bitmap's HICON in an Icon, so a WinForms window can use a WPF resource image.
		/// </summary>
		public static Icon BitmapImageToIcon(BitmapImage bmpImg)
		{
			Icon result;
			PngBitmapEncoder pngBitmapEncoder = new PngBitmapEncoder();
			pngBitmapEncoder.Frames.Add(BitmapFrame.Create(bmpImg));
			using (MemoryStream memoryStream = new MemoryStream())
			{
				pngBitmapEncoder.Save(memoryStream);
				// The encoder leaves the stream positioned at its end. Without rewinding, the
				// Bitmap constructor would start reading at the end and fail.
				memoryStream.Seek(0L, SeekOrigin.Begin);
				using (Bitmap bitmap = new Bitmap(memoryStream))
				{
					IntPtr hicon = bitmap.GetHicon();
					result = Icon.FromHandle(hicon);
				}
			}
			return result;
		}

		/// <summary>
		/// Entry point for the whole flow. The drawing is loaded from the original file name, while
		/// attribute lookups use the DXF text from DwgToDxf. On any uncaught error the partially
		/// filled list is returned after the error has been logged.
		/// </summary>
		public static List<clAcadEntity> GetAcadEnteties(string filename)
		{
			List<clAcadEntity> list = new List<clAcadEntity>();
			string fnOutDXF = DwgToDxf(filename);
			string path = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);
			string text = Path.Combine(path, "randomFileNameForTest.txt");
			frmProgressBar frmProgressBar = new frmProgressBar();
			checked
			{
				try
				{
					Icon icon = BitmapImageToIcon(ResourceConfigurator.Icon);
					frmProgressBar.Icon = icon;
					frmProgressBar.Show();
					frmProgressBar.Activate();
					List<CadBaseEntity> list2 = new List<CadBaseEntity>();
					AddLineToFile(text, "cad image parsing proceed");
					CadImage cadImage = (CadImage)Aspose.CAD.Image.Load(filename);
					try
					{
						frmProgressBar.pfParseDWG.Minimum = 0;
						int num = 0;
						CadBaseEntity[] entities = cadImage.Entities;
						for (int i = 0; i < entities.Length; i++)
						{
							if (entities[i] is CadInsertObject)
							{
								num++;
							}
						}
						// Each insert advances the bar once in the first pass and once in the
						// render pass. For example, 15 inserts give a maximum of 30.
						frmProgressBar.pfParseDWG.Maximum = num * 2;
						AddLineToFile(text, "progressbarMaximum " + num.ToString());
						frmProgressBar.pfParseDWG.Value = 0;
						CadBaseEntity[] entities2 = cadImage.Entities;
						foreach (CadBaseEntity cadBaseEntity in entities2)
						{
							if (cadBaseEntity is CadInsertObject)
							{
								clAcadEntity clAcadEntity = new clAcadEntity();
								clAcadEntity.IsImageProceed = false;
								CadInsertObject cadInsertObject = (CadInsertObject)cadBaseEntity;
								clAcadEntity.Handle = cadInsertObject.ObjectHandle;
								clAcadEntity.OriginalBlockName = cadInsertObject.OriginalBlockName;
								clAcadEntity.Name = cadInsertObject.Name;
								clAcadEntity.Attributes = new List<clAcadAttribute>();
								// Every entity starts with this pseudo-attribute, holding the
								// insert's Name, so a block tag with the same name is dropped by
								// the duplicate check below.
								clAcadEntity.Attributes.Add(new clAcadAttribute
								{
									Name = "OriginalBlockName",
									Value = cadInsertObject.Name,
									Type = AttrTypes.Str
								});
								AddLineToFile(text, "blockName: " + cadInsertObject.Name);
								clAcadEntity.X = cadInsertObject.InsertionPoint.X;
								clAcadEntity.Y = cadInsertObject.InsertionPoint.Y;
								clAcadEntity.Z = cadInsertObject.InsertionPoint.Z;
								list2.Add(cadBaseEntity);
								List<CadBaseEntity> childObjects = cadBaseEntity.ChildObjects;
								foreach (CadBaseEntity cadBaseEntity2 in childObjects)
								{
									if (cadBaseEntity2 is CadAttrib)
									{
										CadAttrib cadAttrib = (CadAttrib)cadBaseEntity2;
										clAcadAttribute clAcadAttribute = new clAcadAttribute();
										clAcadAttribute.Name = cadAttrib.DefinitionTagString;
										clAcadAttribute.Value = cadAttrib.DefaultText;
										AddLineToFile(text, "attributeName: " + cadAttrib.DefinitionTagString);
										double result;
										// The invariant culture is tried first, then the current
										// culture. "12.5" becomes Dbl; "A-12" matches neither and
										// becomes Str.
										bool flag = double.TryParse(cadAttrib.DefaultText, NumberStyles.Any, CultureInfo.InvariantCulture, out result) || double.TryParse(cadAttrib.DefaultText, NumberStyles.Any, CultureInfo.CurrentCulture, out result);
										if (flag)
										{
											clAcadAttribute.Type = AttrTypes.Dbl;
										}
										else
										{
											clAcadAttribute.Type = AttrTypes.Str;
										}
										// Names are compared case-insensitively, and the first tag
										// with a given name wins; later duplicates on the same
										// insert are ignored.
										bool flag2 = clAcadEntity.Attributes.Where((clAcadAttribute a) => string.Equals(a.Name, clAcadAttribute.Name, StringComparison.CurrentCultureIgnoreCase)).Count() == 0;
										if (flag2)
										{
											clAcadEntity.Attributes.Add(clAcadAttribute);
										}
									}
								}
								list.Add(clAcadEntity);
								frmProgressBar.pfParseDWG.Value++;
								AddLineToFile(text, "parsing:" + frmProgressBar.pfParseDWG.Value.ToString());
							}
						}
						// Render pass. Each distinct block name is rasterized once. Later inserts
						// with the same name reuse the result of the first one instead of
						// rendering again.
						foreach (CadBaseEntity cnt in list2)
						{
							CadInsertObject bl = (CadInsertObject)cnt;
							// A match means an entity of this block name already has an image, or
							// has been marked processed with an empty image. The stored path is
							// then copied to every same-named entity that has none yet.
							clAcadEntity clAcadEntity2 = list.Where((clAcadEntity a) => (!string.IsNullOrEmpty(a.ImagePath) || a.IsImageProceed) && string.Equals(a.Name, bl.Name, StringComparison.CurrentCultureIgnoreCase)).FirstOrDefault();
							bool flag3 = clAcadEntity2 != null;
							if (flag3)
							{
								List<clAcadEntity> list3 = (from a in list
								where string.IsNullOrEmpty(a.ImagePath) && string.Equals(a.Name, bl.Name, StringComparison.CurrentCultureIgnoreCase)
								select a).ToList();
								foreach (clAcadEntity obj in list3)
								{
									obj.ImagePath = clAcadEntity2.ImagePath;
								}
								frmProgressBar.pfParseDWG.Value++;
							}
							else
							{
								List<CadBaseEntity> list4 = new List<CadBaseEntity>();
								List<CadBaseEntity> childObjects2 = cnt.ChildObjects;
								// Attribute children are removed from the insert before it is
								// drawn, so their text is left out of the thumbnail.
								childObjects2.RemoveAll((CadBaseEntity a) => a is CadAttrib);
								CadInsertObject cadInsertObject2 = (CadInsertObject)cnt;
								list4.Add(cadInsertObject2);
								// The image's entity array is replaced with just this insert, so
								// only this block is drawn. This replacement is why the first pass
								// had to read all entities before this loop starts.
								cadImage.Entities = list4.ToArray();
								try
								{
									cadImage.UpdateSize(true);
									BmpOptions bmpOptions = new BmpOptions();
									// Renders to a 400 by 400 page with 20-unit margins, shrinking
									// the drawing to fit.
									CadRasterizationOptions cadRasterizationOptions = new CadRasterizationOptions();
									cadRasterizationOptions.AutomaticLayoutsScaling = true;
									cadRasterizationOptions.PageHeight = 400.0f;
									cadRasterizationOptions.PageWidth = 400.0f;
									cadRasterizationOptions.ScaleMethod = ScaleType.ShrinkToFit;
									cadRasterizationOptions.NoScaling = false;
									cadRasterizationOptions.Margins = new Margins
									{
										Top = 20,
										Left = 20,
										Bottom = 20,
										Right = 20
									};
									bmpOptions.VectorRasterizationOptions = cadRasterizationOptions;
									string fileNameWithoutExtension = Path.GetFileNameWithoutExtension(Path.GetRandomFileName());
									string text2 = Path.Combine(Path.GetTempPath(), fileNameWithoutExtension + ".bmp");
									int i = cadImage.ViewPorts.Count;
									checked
									{
										for (int j = 0; j < i; j++)
										{
											CadVportTableObject cadVportTableObject = (CadVportTableObject)cadImage.ViewPorts[j];
											// Picks the viewport named "*active" (compared in
											// lower case), or the sole viewport when there is only
											// one and it has no name. Its view direction is set to
											// (0,0,1), so the block is seen from straight above.
											bool flag4 = (string.IsNullOrEmpty(cadVportTableObject.Name) && cadImage.ViewPorts.Count == 1) || string.Equals(cadVportTableObject.Name.ToLowerInvariant(), "*active");
											if (flag4)
											{
												cadVportTableObject.ViewDirection.X = 0.0;
												cadVportTableObject.ViewDirection.Y = 0.0;
												cadVportTableObject.ViewDirection.Z = 1.0;
												break;
											}
										}
										AddLineToFile(text, "saving image " + text2);
										cadImage.Save(text2, bmpOptions);
										Bitmap bitmap = new Bitmap(text2);
										// More than 98 percent white but not fully white counts as
										// thin linework, which is thickened before saving. For
										// example, 158000 white pixels out of 160000 is 98.75
										// percent and gets boldened.
										bool flag5 = CalculateWhitePixelPercentage(bitmap) > 98.0 && CalculateWhitePixelPercentage(bitmap) != 100.0;
										if (flag5)
										{
											bitmap = Bolden(bitmap);
											string fileNameWithoutExtension2 = Path.GetFileNameWithoutExtension(Path.GetRandomFileName());
											string text3 = Path.Combine(Path.GetTempPath(), fileNameWithoutExtension2 + ".bmp");
											AddLineToFile(text, "saving image after bolden " + text2);
											bitmap.Save(Path.Combine(Path.GetTempPath(), text3));
											// Only the first entity with this block name receives
											// the path. The others get it through the copy branch
											// above when their own inserts come up in this loop.
											clAcadEntity clAcadEntity3 = list.Where((clAcadEntity a) => string.Equals(a.Name, bl.Name, StringComparison.CurrentCultureIgnoreCase)).FirstOrDefault();
											text2 = text3;
											bool flag6 = clAcadEntity3 != null;
											if (flag6)
											{
												clAcadEntity3.ImagePath = text3;
											}
										}
										else
										{
											bool flag7 = CalculateWhitePixelPercentage(bitmap) != 100.0;
											if (flag7)
											{
												clAcadEntity clAcadEntity4 = list.Where((clAcadEntity a) => string.Equals(a.Name, bl.Name, StringComparison.CurrentCultureIgnoreCase)).FirstOrDefault();
												bool flag8 = clAcadEntity4 != null;
												if (flag8)
												{
													clAcadEntity4.ImagePath = text2;
												}
											}
											else
											{
												clAcadEntity clAcadEntity5 = list.Where((clAcadEntity a) => string.Equals(a.Name, bl.Name, StringComparison.CurrentCultureIgnoreCase)).FirstOrDefault();
												bool flag9 = clAcadEntity5 != null;
												if (flag9)
												{
													clAcadEntity5.ImagePath = string.Empty;
													clAcadEntity5.IsImageProceed = true;
												}
											}
										}
									}
								}
								catch (Exception ex4)
								{
									ProjectData.SetProjectError(ex4);
									ProjectData.ClearProjectError();
								}
								frmProgressBar.pfParseDWG.Value++;
							}
						}
					}
					finally
					{
						// The loaded image is disposed even when a render step throws, before the
						// DXF text is read.
						if (cadImage != null)
						{
							((IDisposable)cadImage).Dispose();
						}
					}
					// Each line of the DXF text becomes one row. The code and value of each DXF
					// pair sit on consecutive rows, which the scanners below rely on.
					string[] array = File.ReadAllLines(fnOutDXF);
					List<string> rows = new List<string>(array);
					int num2 = list.Count - 1;
					int num3 = 0;
					// Follows the owner-handle chain up to four steps from each entity's handle.
					// The attributes found at each handle along the way are merged into the
					// entity, and the chain stops at the first empty result.
					while (num3 <= num2)
					{
						AddLineToFile(text, "search ref handle for " + list[num3].Handle);
						string refHandle = clDxfParser.GetRefHandle(list[num3].Handle, rows);
						bool flag10 = !string.IsNullOrEmpty(refHandle);
						if (flag10)
						{
							string refHandle2 = clDxfParser.GetRefHandle(refHandle, rows);
							list[num3] = clDxfParser.GetAcadAttribute(list[num3], refHandle, rows);
							bool flag11 = !string.IsNullOrEmpty(refHandle2);
							if (flag11)
							{
								string refHandle3 = clDxfParser.GetRefHandle(refHandle2, rows);
								list[num3] = clDxfParser.GetAcadAttribute(list[num3], refHandle2, rows);
								bool flag12 = !string.IsNullOrEmpty(refHandle3);
								if (flag12)
								{
									string refHandle4 = clDxfParser.GetRefHandle(refHandle3, rows);
									list[num3] = clDxfParser.GetAcadAttribute(list[num3], refHandle3, rows);
									bool flag13 = !string.IsNullOrEmpty(refHandle4);
									if (flag13)
									{
										string refHandle5 = clDxfParser.GetRefHandle(refHandle4, rows);
										list[num3] = clDxfParser.GetAcadAttribute(list[num3], refHandle4, rows);
									}
								}
							}
						}
						num3++;
					}
					// Same chain walk as above. When the entity has no owner reference, the walk
					// starts from its extension dictionary instead. Because GetAcadAttribute
					// overwrites existing names, repeating a chain leaves the same values.
					int num4 = list.Count - 1;
					int num5 = 0;
					checked
					{
						while (num5 <= num4)
						{
							string text4 = clDxfParser.GetRefHandle(list[num5].Handle, rows);
							bool flag14 = string.IsNullOrEmpty(text4);
							if (flag14)
							{
								text4 = clDxfParser.GetDicHandle(list[num5].Handle, rows);
							}
							bool flag15 = !string.IsNullOrEmpty(text4);
							if (flag15)
							{
								string refHandle6 = clDxfParser.GetRefHandle(text4, rows);
								list[num5] = clDxfParser.GetAcadAttribute(list[num5], text4, rows);
								bool flag16 = !string.IsNullOrEmpty(refHandle6);
								if (flag16)
								{
									string refHandle7 = clDxfParser.GetRefHandle(refHandle6, rows);
									list[num5] = clDxfParser.GetAcadAttribute(list[num5], refHandle6, rows);
									bool flag17 = !string.IsNullOrEmpty(refHandle7);
									if (flag17)
									{
										string refHandle8 = clDxfParser.GetRefHandle(refHandle7, rows);
										list[num5] = clDxfParser.GetAcadAttribute(list[num5], refHandle7, rows);
										bool flag18 = !string.IsNullOrEmpty(refHandle8);
										if (flag18)
										{
											string refHandle9 = clDxfParser.GetRefHandle(refHandle8, rows);
											list[num5] = clDxfParser.GetAcadAttribute(list[num5], refHandle8, rows);
										}
									}
								}
							}
							num5++;
						}
						AddLineToFile(text, "parsing completed");
						AddLineToFile(text, "progress bar end process");
						frmProgressBar.Close();
						AddLineToFile(text, "parsing task completed");
						return list;
					}
				}
				catch (Exception ex2)
				{
					ProjectData.SetProjectError(ex2);
					Exception ex = ex2;
					frmProgressBar.Close();
					AddLineToFile(text, ex.Message);
					AddLineToFile(text, "trace: " + (string.IsNullOrEmpty(ex.StackTrace) ? string.Empty : ex.StackTrace));
					AddLineToFile(text, "inner: " + ((ex.InnerException == null) ? string.Empty : ex.InnerException.Message));
					AddLineToFile(text, "source: " + (string.IsNullOrEmpty(ex.Source) ? string.Empty : ex.Source));
					ProjectData.ClearProjectError();
				}
				return list;
			}
		}

		/// <summary>
		/// Returns a thickened copy of the image. Each pixel whose red, green and blue are all
		/// below 255 paints its four direct neighbours black in the copy. Pixels are read from the
		/// unchanged source, so new black pixels do not spread further. For example, a dark pixel
		/// at (5,5) blackens (4,5), (6,5), (5,4) and (5,6).
		/// </summary>
		public static Bitmap Bolden(Bitmap bmp0)
		{
			Bitmap bitmap = new Bitmap(bmp0.Width, bmp0.Height);
			System.Drawing.Imaging.PixelFormat pixelFormat = bmp0.PixelFormat;
			bitmap = bmp0.Clone(new RectangleF(0f, 0f, bmp0.Width, bmp0.Height), pixelFormat);
			Graphics graphics = Graphics.FromImage(bitmap);
			graphics.DrawImage(bitmap, 0, 0);
			int num = checked(bmp0.Width - 1);
			checked
			{
				for (int i = 0; i <= num; i++)
				{
					int num2 = checked(bmp0.Height - 1);
					for (int j = 0; j <= num2; j++)
					{
						Color pixel = bmp0.GetPixel(i, j);
						// A pixel with any channel at 255, such as pure red (255,0,0), does not
						// count as dark.
						bool flag = pixel.R != 255 && pixel.G != 255 && pixel.B != 255;
						if (flag)
						{
							bool flag2 = checked(i + 1) < bmp0.Width;
							if (flag2)
							{
								bitmap.SetPixel(checked(i + 1), j, Color.Black);
							}
							// The left and upper neighbours are written only when their index is
							// greater than 0, so column 0 and row 0 are never painted from a
							// neighbour.
							bool flag3 = checked(i - 1) > 0;
							if (flag3)
							{
								bitmap.SetPixel(checked(i - 1), j, Color.Black);
							}
							bool flag4 = checked(j + 1) < bmp0.Height;
							if (flag4)
							{
								bitmap.SetPixel(i, checked(j + 1), Color.Black);
							}
							bool flag5 = checked(j - 1) > 0;
							if (flag5)
							{
								bitmap.SetPixel(i, checked(j - 1), Color.Black);
							}
						}
					}
				}
				return bitmap;
			}
		}

		/// <summary>
		/// Finds the row equal to the handle (compared untrimmed) that is preceded by the rows
		/// "330", "0", X and "5", with those rows trimmed, and returns X trimmed. For example, rows
		/// "330","0","1A","5","2B" with handle "2B" return "1A". Returns an empty string when
		/// nothing matches.
		/// </summary>
		public static string GetRefHandle(string handle, List<string> Rows)
		{
			int num = 0;
			checked
			{
				foreach (string text in Rows)
				{
					bool flag = string.Compare(text, handle, StringComparison.CurrentCultureIgnoreCase) == 0 && string.Compare(Rows[num - 1].Trim(), "5", StringComparison.CurrentCultureIgnoreCase) == 0 && (string.Compare(Rows[num - 3].Trim(), "0", StringComparison.CurrentCultureIgnoreCase) == 0 && string.Compare(Rows[num - 4].Trim(), "330", StringComparison.CurrentCultureIgnoreCase) == 0);
					if (flag)
					{
						return Rows[num - 2].Trim();
					}
					num++;
				}
				return string.Empty;
			}
		}

		/// <summary>
		/// Finds the row equal to the handle where the row two before it is "1", the row two after
		/// it contains "AcDbDictionary" and the row three after it is "ACAD_XDICTIONARY". It
		/// returns the row four after it, trimmed, or an empty string when nothing matches.
		/// </summary>
		public static string GetDicHandle(string handle, List<string> Rows)
		{
			int num = 0;
			checked
			{
				foreach (string text in Rows)
				{
					bool flag = string.Compare(text, handle, StringComparison.CurrentCultureIgnoreCase) == 0 && Rows[num + 2].Trim().Contains("AcDbDictionary") && string.Compare(Rows[num - 2].Trim(), "1", StringComparison.CurrentCultureIgnoreCase) == 0 && string.Compare(Rows[num + 3].Trim(), "ACAD_XDICTIONARY", StringComparison.CurrentCultureIgnoreCase) == 0;
					if (flag)
					{
						return Rows[num + 4].Trim();
					}
					num++;
				}
				return string.Empty;
			}
		}

		/// <summary>
		/// Scans the rows of the object whose handle is given, pairs each 300 name with a 40 value,
		/// and merges the pairs into the entity's attributes. New names are added; existing names,
		/// compared case-insensitively, get their value overwritten. The same entity object is
		/// returned.
		/// </summary>
		public static clAcadEntity GetAcadAttribute(clAcadEntity entity, string XRecordHanlde, List<string> Entities)
		{
			bool flag = false;
			bool flag2 = false;
			bool flag3 = false;
			string text = string.Empty;
			string text2 = string.Empty;
			int num = 0;
			checked
			{
				foreach (string text3 in Entities)
				{
					// The object starts at a handle row preceded by "5", with "100" four rows
					// before it. Several such headers can open the section again later in the
					// scan.
					bool flag4 = string.Compare(text3, XRecordHanlde, StringComparison.CurrentCultureIgnoreCase) == 0 && string.Compare(Entities[num - 1].Trim(), "5", StringComparison.CurrentCultureIgnoreCase) == 0 && string.Compare(Entities[num - 4].Trim(), "100", StringComparison.CurrentCultureIgnoreCase) == 0;
					if (flag4)
					{
						flag = true;
					}
					// A 300 code whose next row is "AcDbText" is not taken as a name.
					bool flag5 = flag && string.Compare(text3.Trim(), "300", StringComparison.CurrentCultureIgnoreCase) == 0 && string.Compare(Entities[num + 1].Trim(), "AcDbText", StringComparison.CurrentCultureIgnoreCase) != 0;
					if (flag5)
					{
						text = Entities[num + 1].Trim();
						flag2 = true;
					}
					bool flag6 = flag && string.Compare(text3.Trim(), "40", StringComparison.CurrentCultureIgnoreCase) == 0;
					if (flag6)
					{
						text2 = Entities[num + 1].Trim();
						flag3 = true;
					}
					// A pair is stored as soon as both a name and a value have been seen, in
					// either order. If two names come before a value, the later name is used. For
					// example, "300","WIDTH","40","12.5" yields WIDTH = 12.5 as Dbl.
					bool flag7 = flag2 && flag3;
					if (flag7)
					{
						clAcadAttribute clAcadAttribute = new clAcadAttribute();
						clAcadAttribute.Name = text;
						clAcadAttribute.Value = text2;
						double result;
						bool flag8 = double.TryParse(text2, NumberStyles.Any, CultureInfo.InvariantCulture, out result) || double.TryParse(text2, NumberStyles.Any, CultureInfo.CurrentCulture, out result);
						if (flag8)
						{
							clAcadAttribute.Type = AttrTypes.Dbl;
						}
						else
						{
							clAcadAttribute.Type = AttrTypes.Str;
						}
						bool flag9 = entity.Attributes.Where((clAcadAttribute a) => string.Equals(a.Name, clAcadAttribute.Name, StringComparison.CurrentCultureIgnoreCase)).Count() == 0;
						if (flag9)
						{
							entity.Attributes.Add(clAcadAttribute);
						}
						else
						{
							clAcadAttribute clAcadAttribute2 = entity.Attributes.Where((clAcadAttribute a) => string.Equals(a.Name.ToLower(), clAcadAttribute.Name.ToLower(), StringComparison.CurrentCultureIgnoreCase)).FirstOrDefault();
							clAcadAttribute2.Value = clAcadAttribute.Value;
						}
						flag2 = false;
						flag3 = false;
					}
					// Any trimmed row "0" closes the section, including a value row that reads 0,
					// which ends the section once it has been captured.
					bool flag10 = flag && string.Compare(text3.Trim(), "0", StringComparison.CurrentCultureIgnoreCase) == 0;
					if (flag10)
					{
						flag = false;
					}
					num++;
				}
				return entity;
			}
		}

		/// <summary>
		/// Same scan as GetAcadAttribute, except that it does not skip a name of "AcDbText" and
		/// always types the pair as Dbl without parsing the value.
		/// </summary>
		public static clAcadEntity GetAcadParameter(clAcadEntity entity, string XRecordHanlde, List<string> Entities)
		{
			bool flag = false;
			bool flag2 = false;
			bool flag3 = false;
			string name = string.Empty;
			string value = string.Empty;
			int num = 0;
			checked
			{
				foreach (string text in Entities)
				{
					bool flag4 = string.Compare(text, XRecordHanlde, StringComparison.CurrentCultureIgnoreCase) == 0 && string.Compare(Entities[num - 1].Trim(), "5", StringComparison.CurrentCultureIgnoreCase) == 0 && string.Compare(Entities[num - 4].Trim(), "100", StringComparison.CurrentCultureIgnoreCase) == 0;
					if (flag4)
					{
						flag = true;
					}
					bool flag5 = flag && string.Compare(text.Trim(), "300", StringComparison.CurrentCultureIgnoreCase) == 0;
					if (flag5)
					{
						name = Entities[num + 1].Trim();
						flag2 = true;
					}
					bool flag6 = flag && string.Compare(text.Trim(), "40", StringComparison.CurrentCultureIgnoreCase) == 0;
					if (flag6)
					{
						value = Entities[num + 1].Trim();
						flag3 = true;
					}
					bool flag7 = flag2 && flag3;
					if (flag7)
					{
						clAcadAttribute clAcadAttribute = new clAcadAttribute();
						clAcadAttribute.Name = name;
						clAcadAttribute.Value = value;
						clAcadAttribute.Type = AttrTypes.Dbl;
						bool flag8 = entity.Attributes.Where((clAcadAttribute a) => string.Equals(a.Name, clAcadAttribute.Name, StringComparison.CurrentCultureIgnoreCase)).Count() == 0;
						if (flag8)
						{
							entity.Attributes.Add(clAcadAttribute);
						}
						else
						{
							clAcadAttribute clAcadAttribute2 = entity.Attributes.Where((clAcadAttribute a) => string.Equals(a.Name.ToLower(), clAcadAttribute.Name.ToLower(), StringComparison.CurrentCultureIgnoreCase)).FirstOrDefault();
							clAcadAttribute2.Value = clAcadAttribute.Value;
						}
						flag2 = false;
						flag3 = false;
					}
					bool flag9 = flag && string.Compare(text.Trim(), "0", StringComparison.CurrentCultureIgnoreCase) == 0;
					if (flag9)
					{
						flag = false;
					}
					num++;
				}
				return entity;
			}
		}

		/// <summary>
		/// Returns the share of pure white pixels (255,255,255) as a percentage between 0 and 100.
		/// For example, 400 x 400 is 160000 pixels, and 157000 white pixels give 98.125.
		/// </summary>
		public static double CalculateWhitePixelPercentage(Bitmap image)
		{
			double num = 0.0;
			// The pixel count is computed in checked int arithmetic before conversion to double. A
			// zero-sized image makes the result 0/0, which is NaN.
			double num2 = checked(image.Width * image.Height);
			checked
			{
				int num3 = image.Height - 1;
				for (int i = 0; i <= num3; i++)
				{
					int num4 = image.Width - 1;
					for (int j = 0; j <= num4; j++)
					{
						Color pixel = image.GetPixel(j, i);
						bool flag = pixel.R == 255 && pixel.G == 255 && pixel.B == 255;
						if (flag)
						{
							num += 1.0;
						}
					}
				}
				double result = num / num2 * 100.0;
				return result;
			}
		}

		/// <summary>
		/// Creates an empty file only when none exists; an existing file is left untouched.
		/// </summary>
		public static void CheckAndCreateFile(string filePath)
		{
			bool flag = !File.Exists(filePath);
			if (flag)
			{
				using (FileStream fileStream = File.Create(filePath))
				{
					fileStream.Close();
				}
			}
		}

		/// <summary>
		/// Opens the file for each call, appends one line and closes it again. File.AppendText
		/// creates the file if it is missing.
		/// </summary>
		public static void AddLineToFile(string filePath, string line)
		{
			using (StreamWriter streamWriter = File.AppendText(filePath))
			{
				streamWriter.WriteLine(line);
			}
		}
	}
}
