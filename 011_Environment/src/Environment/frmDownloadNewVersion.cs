/*
 * Shows a new-version dialog, fills it with news entries read from a web page, and then either
 * just closes or launches the updater, depending on a permission string. The constructor stores
 * whether AdminPermission equals "OnlyInfo" in permissionToUpdate. The Load handler sets the
 * translated captions, calls ReadRecordsFromSite and builds one DataGridView per record through
 * CreateDGV inside the news panel, then resizes the form by record count. Each grid keeps its
 * record's link in Tag, which the double-click handler opens. The right-hand button reaches
 * BtnCloseClick, which reads permissionToUpdate to choose between closing and running the updater.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Microsoft.VisualBasic.CompilerServices;

namespace Environment
{
    public partial class frmDownloadNewVersion : global::System.Windows.Forms.Form
    {
        /// <summary>
        /// True only when the constructor received exactly "OnlyInfo". It chooses the right-hand
        /// button's caption in Load and what BtnCloseClick does.
        /// </summary>
        private bool permissionToUpdate;
        public frmDownloadNewVersion(string Version, string AdminPermission)
            : base()
        {
            // Load only fires when the form is shown, so the handler can be attached before
            // InitializeComponent has created the controls.
            Load += frmDownloadNewVersion_Load;
            InitializeComponent();
            // The Load handler later overwrites this label's text with a fixed translated caption,
            // so the Version string is visible only until the form loads.
            GetLabelVersion().Text = TranslationHelper.GetTranslator().Translate("Версия") + Version + TranslationHelper.GetTranslator().Translate(" ГОТОВА!");
            // CompareString with false compares case-sensitively, so "onlyinfo" or "OnlyInfo "
            // take the else branch.
            if (Operators.CompareString(AdminPermission, "OnlyInfo", false) == 0)
            {
                SetPremissionToUpdate(true);
            }
            else
            {
                SetPremissionToUpdate(false);
            }
        }

        private bool MustBeInstall()
        {
            return permissionToUpdate;
        }

        //Установка атрибутов и текста надписей при обновлении и при просмотре версии
        private void SetPremissionToUpdate(bool upgr)
        {
            // Only the true case changes controls; false keeps the designer's caption and leaves
            // the downloading label hidden.
            permissionToUpdate = upgr;
            if (upgr == true)
            {
                GetButtonOk().Text = TranslationHelper.GetTranslator().Translate("ОБНОВИТЬ");
                GetLabelDownloading().Visible = true;
            }
        }

        //Обработчик события нажатия на кнопку отката или обновления
        private void BtnCloseClick(object sender, EventArgs e)
        {
            // Reached from the right-hand button, which SetButtonOk wires to this handler. When
            // permissionToUpdate is true it clears the launch flag and only closes. Otherwise it
            // sets the flag, calls RunUpdater and then closes.
            if (permissionToUpdate == true)
            {
                updtr.clPermitionToNewVersion.isUpdtrExecLaunched = false;
                Close();
            }
            else
            {
                // The flag is set before RunUpdater() so that the state is already in place when it
                // runs.
                updtr.clPermitionToNewVersion.isUpdtrExecLaunched = true;
                SharedState.statusReporter.RunUpdater();
                Close();
            }
        }


        //Обработчик события нажатия на кнопку закрытия формы
        private void UpdaterLocation(object sender, EventArgs e)
        {
            // Wired by SetButtonCancel to the left-hand button, which also carries
            // DialogResult.Cancel.
            Close();
        }

        //Метод чтения новостей с сайта
        public List<RecordFromSite> ReadRecordsFromSite()
        {
            string SentenceWithText;
            int WordLocation;
            string s;
            int EndOfQuotationMark, Counter;
            string[] Strings;
            RecordFromSite rfs;
            List<RecordFromSite> wRecords = new List<RecordFromSite>();
            try
            {
                string wImgReference, wTextReference;
                // GetResponse is synchronous and this runs from the Load handler, so the form
                // waits for the download before it appears.
                System.Net.WebResponse wrs = System.Net.WebRequest.Create("https://updatesydador.site/updtr_dsc/index.html").GetResponse();
                System.IO.Stream wStream = wrs.GetResponseStream();
                s = new System.IO.StreamReader(wStream).ReadToEnd();
                // Drops everything before the data marker. If a marker is missing, IndexOf returns
                // -1 and Remove throws, which the catch below turns into an empty or partial
                // result.
                s = s.Remove(0, s.IndexOf("<!--Datas-->"));
                // The text marker is 11 characters long but only 7 are skipped, so its last four
                // characters stay at the front. They end up in the first split piece, which the
                // "</h3>" test then ignores.
                s = s.Remove(0, s.IndexOf("<!--Text-->") + 7);
                // Cuts from 8 characters before the end marker through the end of the string. For
                // example, with length 100 and the marker at 90, it removes 18 characters starting
                // at 82.
                s = s.Remove(s.IndexOf("<!-- end Text -->") - 8, s.Length - s.IndexOf("<!-- end Text -->") + 8);
                s = s.Replace("\r", string.Empty).Replace("\n", string.Empty);
                // Splits on the opening heading tag. Only pieces that begin with "</h3>" count as
                // news entries.
                Strings = s.Split(new string[] { "<h3>" }, StringSplitOptions.None);
                var loopTo = Enumerable.Count(Strings) - 1;
                for (Counter = 0; Counter <= loopTo; Counter++)
                {
                    if (Strings[Counter].IndexOf("</h3>") == 0)
                    {
                        wImgReference = string.Empty;
                        wTextReference = string.Empty;
                        WordLocation = Strings[Counter].IndexOf("</br></h3>");
                        var wHeader = Strings[Counter].Substring(2, WordLocation - 2);
                        // Removes text through the "</br>" of that closing pair, so the remaining
                        // text starts at its "</h3>".
                        SentenceWithText = Strings[Counter].Remove(0, WordLocation + 5);
                        WordLocation = SentenceWithText.IndexOf("class=\"news_text\">");
                        EndOfQuotationMark = SentenceWithText.IndexOf("</br></h3>");
                        // Skips all 18 characters of the class attribute marker; the offsets
                        // are tied to the site's exact markup.
                        string wNewsContent = SentenceWithText.Substring(WordLocation + 18, EndOfQuotationMark - WordLocation - 18);
                        // Removes text through the "</br>" that ends the news text, for the same
                        // reason as above.
                        SentenceWithText = SentenceWithText.Remove(0, EndOfQuotationMark + 5);
                        WordLocation = SentenceWithText.IndexOf("<img class=\"image_option\" src=\"");
                        // The image block is optional. Without it, Img stays empty and CreateDGV
                        // skips the download.
                        if (WordLocation >= 0)
                        {
                            WordLocation = SentenceWithText.IndexOf("<img class=\"image_option\" src=\"");
                            EndOfQuotationMark = SentenceWithText.IndexOf("></img>", WordLocation);
                            // The image reference is cut from just after the src quote of the img tag
                            // to one character before "></img>".
                            wImgReference = SentenceWithText.Substring(WordLocation + 31, EndOfQuotationMark - WordLocation - 32);
                            // Moves past the image block so that the link search starts after it.
                            EndOfQuotationMark = SentenceWithText.IndexOf("</br></h3>");
                            SentenceWithText = SentenceWithText.Remove(0, EndOfQuotationMark + 5);
                        }

                        WordLocation = SentenceWithText.IndexOf("<!--Link-->");
                        // The link is optional. After skipping the 11-character link marker, it
                        // keeps everything before the first double quote at index 1 or later. If
                        // there is no such quote, Remove throws, and the catch ends parsing.
                        if (WordLocation >= 0)
                        {
                            WordLocation = SentenceWithText.IndexOf("<!--Link-->");
                            SentenceWithText = SentenceWithText.Remove(0, WordLocation + 11);
                            EndOfQuotationMark = SentenceWithText.IndexOf('"', 1);
                            wTextReference = SentenceWithText.Remove(EndOfQuotationMark, Enumerable.Count(SentenceWithText) - EndOfQuotationMark);
                        }

                        rfs = new RecordFromSite();
                        rfs.Header = wHeader.Replace("&nbsp;", string.Empty);
                        rfs.Img = wImgReference;
                        rfs.Link = wTextReference;
                        // In the text, "<br>" becomes &nbsp; and a backtick becomes a line break.
                        rfs.Text = wNewsContent.Replace("<br>", "&nbsp;").Replace("`", @"
");
                        wRecords.Add(rfs);
                    }
                }
            }
            catch (Exception wException)
            {
                // Any failure, whether network, missing marker or bad offset, ends parsing here
                // without an error. The returned list keeps every record added before the failure
                // and may be empty.
                Microsoft.VisualBasic.CompilerServices.ProjectData.SetProjectError(wException);
                var wEx = wException;
                wEx.ToString();
                Microsoft.VisualBasic.CompilerServices.ProjectData.ClearProjectError();
            }

            return wRecords;
        }

        //Процедура, которая отвечают за надписи окна и за вывод новостей
        private void frmDownloadNewVersion_Load(object sender, EventArgs e)
        {
            this.Icon = MultiLan.ResourceConfigurator.WinIcon;
            this.Text = TranslationHelper.GetTranslator().Translate("Новая версия");
            GetLabelVersion().Text = TranslationHelper.GetTranslator().Translate("Доступна новая версия");
            GetGroupNews().Text = TranslationHelper.GetTranslator().Translate("Описание");
            GetButtonCancel().Text = TranslationHelper.GetTranslator().Translate("Не обновлять");
            if (permissionToUpdate == true)
            {
                GetButtonOk().Text = TranslationHelper.GetTranslator().Translate("ОБНОВИТЬ");
            }
            else
            {
                GetButtonOk().Text = TranslationHelper.GetTranslator().Translate("ОТКАТИТЬ");
            }

            GetLabelDownloading().Text = TranslationHelper.GetTranslator().Translate("Для обновления закройте RevIt и нажмите ОБНОВИТЬ");
            // Records arrive in page order. Their index sets both each grid's vertical position
            // and its temporary image file name.
            List<RecordFromSite> wRecords = ReadRecordsFromSite();
            int i;
            double wOffset = 0d;
            // Starts from 140 pixels per record plus one extra slot and 50. Two records give
            // (2+1)*140+50 = 470.
            this.Size = new Size(this.Size.Width, (wRecords.Count + 1) * 140 + 50);
            // With three records or fewer, each grid is made 15 pixels wider.
            if (wRecords.Count <= 3)
            {
                wOffset = 15d;
            }

            var loopTo = wRecords.Count - 1;
            for (i = 0; i <= loopTo; i++)
            {
                // Each grid sits at y = i*140, so the 128-pixel grids leave a 12-pixel gap. Images
                // go to the temp folder as "0.bmp", "1.bmp" and so on, reused on every load.
                CreateDGV((int)Math.Round(wOffset), wRecords[i].Header, wRecords[i].Text, wRecords[i].Img, i.ToString() + ".bmp", i * 140, wRecords[i].Link);
            }

            // With no records, the news group is hidden and the form shrinks to the buttons. With
            // more than three, the height is capped at 610 and the panel's AutoScroll handles the
            // rest.
            if (wRecords.Count == 0)
            {
                this.Size = new Size(this.Size.Width, 155);
                GetGroupNews().Visible = false;
            }
            else if (wRecords.Count > 3)
            {
                this.Size = new Size(this.Size.Width, 610);
            }
        }

        //Создание нового поля с темой новости
        public void CreateDGV(int scrollOffset, string sHeaderText, string sText, string imgFileName, string imgFileShortName, int locZ, string link)
        {
            // Builds one read-only grid per record. Column 0 holds the header and wrapped text,
            // column 1 holds the image, and Tag carries the link.
            var wDgvGlobal = new DataGridView();

            wDgvGlobal.Location = new Point(0, locZ);
            // The height of 128 matches the single row's height set below.
            wDgvGlobal.Size = new Size(465 + scrollOffset, 128);
            wDgvGlobal.AllowUserToAddRows = false;
            // Чтобы исключить возможность удаления строк используем свойство AllowUserToDeleteRows.
            wDgvGlobal.AllowUserToDeleteRows = false;
            // Чтобы исключить возможность изменения размера столбцов используем свойство AllowUserToResizeColumns.
            wDgvGlobal.AllowUserToResizeColumns = false;
            // Чтобы исключить возможность показа заголовков для строк используем свойство RowHeadersVisible.
            wDgvGlobal.RowHeadersVisible = false;
            // свойства фона
            wDgvGlobal.ColumnHeadersDefaultCellStyle.BackColor = Color.White;
            // Включим возможность смены цвета ячеек заголовков
            wDgvGlobal.EnableHeadersVisualStyles = false;

            // Выравнивание текста для заголовков обычных столбцов:
            wDgvGlobal.ColumnHeadersDefaultCellStyle.Alignment = DataGridViewContentAlignment.TopCenter;

            // Установим размер ячеек для заголовков обычных столбцов:
            wDgvGlobal.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            DataGridViewTextBoxColumn wTextBoxColumn = new DataGridViewTextBoxColumn();
            DataGridViewImageColumn wImageBoxColumn = new DataGridViewImageColumn();
            wDgvGlobal.Columns.Add(wTextBoxColumn);
            wDgvGlobal.Columns.Add(wImageBoxColumn);
            // Установим заголовки столбцов:
            wDgvGlobal.Columns[0].HeaderText = sHeaderText;
            // Выравнивание текста для столбцов:
            wDgvGlobal.Columns[0].DefaultCellStyle.Alignment = DataGridViewContentAlignment.TopLeft;

            // Сделаем столбцы с заголовками по размеру таблицы
            wDgvGlobal.Columns[0].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            wDgvGlobal.Columns[0].Name = "cTheme";
            wDgvGlobal.Columns[0].ReadOnly = true;
            wDgvGlobal.Columns[0].SortMode = DataGridViewColumnSortMode.NotSortable;

            // Установим ширину столбцов (если размер столбцов задаем вручную):
            wDgvGlobal.Columns[1].Width = 128;
            // Выравнивание текста для столбцов:
            wDgvGlobal.Columns[1].DefaultCellStyle.Alignment = DataGridViewContentAlignment.TopLeft;

            // Добавим первую строку:
            wDgvGlobal.Rows.Add();
            // The only row. CreateDGV never adds another.
            DataGridViewRow wRowGlobal = wDgvGlobal.Rows[0];
            // разрешить разрыв текста по строкам
            wRowGlobal.DefaultCellStyle.WrapMode = DataGridViewTriState.True;
            // Заполним первую строку:
            wRowGlobal.Cells[0].Value = sText;
            // Установим ширину строк (если размер строк задаем вручную):
            wDgvGlobal.Rows[0].Height = 128;
            System.Net.WebClient webClient = new System.Net.WebClient();
            // An empty image reference leaves the image cell null, so CellFormatting sets no
            // tooltip on it.
            if (!string.IsNullOrEmpty(imgFileName))
            {
                Uri uri = new Uri(imgFileName);
                // GetTempPath ends with a separator, so the short name is appended directly.
                string selectedPath = System.IO.Path.GetTempPath() + imgFileShortName;
                webClient.DownloadFile(uri, selectedPath);
                // Image.FromFile keeps the file locked while the image exists, so the cell gets a
                // copy and the file is released at once.
                using (Image local_FromFile = Image.FromFile(selectedPath))
                {
                    wRowGlobal.Cells[1].Value = new Bitmap(local_FromFile);
                }
            }
            // Clearing every selection keeps the grid from showing a highlighted cell.
            wDgvGlobal.SelectionChanged += DGV_SelectionChanged;
            GetPanelNews().Controls.Add(wDgvGlobal);
            wDgvGlobal.MouseDoubleClick += DGV_MouseDoubleClick;
            // DGV_MouseDoubleClick reads the link back from here.
            wDgvGlobal.Tag = link;
            wDgvGlobal.CellFormatting += dgv_CellFormatting;
        }


        private void DGV_SelectionChanged(object sender, EventArgs e)
        {
            ((DataGridView)sender).ClearSelection();
        }

        private void DGV_MouseDoubleClick(object sender, EventArgs e)
        {
            // Only absolute http or https links are opened. Empty links, relative links and other
            // schemes return without doing anything.
            string wLink = ((DataGridView)sender).Tag as string;
            Uri wUri;
            if (!Uri.TryCreate(wLink, UriKind.Absolute, out wUri) || (wUri.Scheme != Uri.UriSchemeHttp && wUri.Scheme != Uri.UriSchemeHttps))
            {
                return;
            }

            Process.Start(wLink);
        }

        private void dgv_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            var wValue = e.Value;
            // Only cells with a value get the double-click hint as a tooltip.
            if (!(wValue is null))
                ((DataGridView)sender)[e.ColumnIndex, e.RowIndex].ToolTipText = TranslationHelper.GetTranslator().Translate("Два раза нажмите, для просмотра");
        }

        /// <summary>
        /// Plain holder filled by ReadRecordsFromSite and passed field by field to CreateDGV. Img
        /// and Link are empty strings when the page has no such block.
        /// </summary>
        public class RecordFromSite
        {
            public string Header;
            public string Text;
            public string Img;
            public string Link;
        }
    }
}
