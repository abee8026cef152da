/*
 * Downloads a file from a web address into a local path and reports progress and outcome only
 * through registry values, which RegistryQ later reads. RunAsnc first stores the download folder
 * through PrepareToDownload, then DownloadFileAsync starts an asynchronous WebClient download and
 * holds the caller in a loop. The loop ends when either completion flag is set or a connectivity
 * probe fails. The progress handler writes the percentage as text, and the completion handler
 * chooses the flag. Both flags are static and reset at every start, so they describe only the
 * latest download.
 */
using System;
using System.Net;
using System.Windows.Forms;
using updtr.CommonNS;
using updtr.RegistryWorkNS;
using static System.Windows.Forms.AxHost;
using System.ComponentModel;


namespace updtr
{
    public class Dwnlder
    {
        /// <summary>
        /// Set by DownloadFileCompleted on an error, a cancellation or an exception in that
        /// handler. Once it is true, the progress handler stops writing, so a late percentage
        /// cannot overwrite the stored error value.
        /// </summary>
        private static bool isErrorDownloadFinish;
        /// <summary>
        /// Set only when completion reports neither an error nor a cancellation.
        /// </summary>
        private static bool isSuccesfulDownloadFinish;

        /// <summary>
        /// Returns only after the wait loop in DownloadFileAsync ends, so the caller is blocked for
        /// the whole download.
        /// </summary>
        public static void RunAsnc(string fileName, string webPath)
        {
            string fileNameDWNLD = PrepareToDownload(fileName);
            DownloadFileAsync(fileName, webPath, fileNameDWNLD);
        }

        /// <summary>
        /// Returns its argument unchanged. The folder returned by CommonFn.CreateFolder is saved to
        /// the registry so that RegistryQ.ReadDownloadFolderName can find it later.
        /// </summary>
        private static string PrepareToDownload(string fullFileName)
        {
            string downloadFolder = CommonFn.CreateFolder(fullFileName); //"C:\\web_1c_Update" 
            string downloadFileName = fullFileName; //"C:\\web_1c_Update\\1.jpg" 
            RegistryWork.saveValueToRegistry(Transmitter.RegisterParameterDownloadFolderName, downloadFolder, Transmitter.RegisterFolderPath);
            return downloadFileName;
        }

        private static void DownloadFileAsync(string fileName, string webPath, string fileNameDWNLD)
        {
            // Flags are cleared before the client starts, because the handlers set them while the
            // loop below is running.
            isErrorDownloadFinish = false;
            isSuccesfulDownloadFinish = false;
            WebClient klient = new WebClient();
            Uri adres = new Uri(webPath);
            // Handlers are attached before DownloadFileAsync, so no event raised right after the
            // start is missed.
            klient.DownloadProgressChanged += DownloadProgressChanged1;
            klient.DownloadFileCompleted += DownloadFileCompleted;
            klient.DownloadFileAsync(adres, fileNameDWNLD);
            // Each pass makes a blocking HTTP probe with a timeout of up to 10 seconds, which also
            // sets the pace of the loop. A failed probe stores the error value and stops the wait.
            while ((!isErrorDownloadFinish && (!isSuccesfulDownloadFinish)))
            {
                WriteToLog("Цикл ожидания ответа от сервера об успешной закачке.");
                if (!CheckForInternetConnection("http://google.ru"))
                {
                    RegistryWork.saveValueToRegistry(Transmitter.RegisterParameterPercentageName, Transmitter.ErrorValue, Transmitter.RegisterFolderPath);
                    return;
                }
            }
            return;
        }


        /// <summary>
        /// Yields true only if a response arrives within timeoutMs. Any exception, including the
        /// WebException that GetResponse throws for an error status, yields false. The response is
        /// disposed at once, and KeepAlive is false so no connection is held open.
        /// </summary>
        private static bool CheckForInternetConnection(string url, int timeoutMs = 10000)
        {
            try
            {
                var myRequest = (HttpWebRequest)WebRequest.Create(url);
                myRequest.KeepAlive = false;
                myRequest.Timeout = timeoutMs;
                using (var response = (HttpWebResponse)myRequest.GetResponse())
                    return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Writes every reported percentage to the registry as text, and
        /// RegistryQ.isDownloadCompleted reads that value. All exceptions are swallowed.
        /// </summary>
        private static void DownloadProgressChanged1(object sender,DownloadProgressChangedEventArgs e )
        {
            try
            {
                if (isErrorDownloadFinish)
                {
                    return;
                }

                int percentage = e.ProgressPercentage;
                RegistryWork.saveValueToRegistry(Transmitter.RegisterParameterPercentageName, percentage.ToString(), Transmitter.RegisterFolderPath);

              
                // Bytes received are stored only when the percentage text equals
                // Transmitter.Hundred100Value, and RegistryQ.ReadBytesRecieved reads them.
                if (percentage.ToString() == Transmitter.Hundred100Value)
                {
                    RegistryWork.saveValueToRegistry(Transmitter.RegisterParameterBytesRecievedName, e.BytesReceived.ToString(), Transmitter.RegisterFolderPath);
                    percentage = e.ProgressPercentage;

                }


                WriteToLog("Записуем процент сравнения: " + percentage);
            }
            catch (Exception er)
            {
                ;
            }

        }

        /// <summary>
        /// An error sets the error flag and stores the error value. A cancellation sets the error
        /// flag without writing to the registry. Any other outcome sets the success flag, and an
        /// exception also sets the error flag so that the wait loop ends.
        /// </summary>
        private static void DownloadFileCompleted(Object sender, AsyncCompletedEventArgs e)
        {
            try
            {

                WriteToLog("Событие DownloadFileCompleted");
                if (e == null)
                {
                    WriteToLog("(System.ComponentModel.AsyncCompletedEventArgs)= е равно NULL ");
                }

                if (e.Error != null)
                {
                    isErrorDownloadFinish = true;
                    RegistryWork.saveValueToRegistry(Transmitter.RegisterParameterPercentageName, Transmitter.ErrorValue, Transmitter.RegisterFolderPath);
                    WriteToLog("(System.ComponentModel.AsyncCompletedEventArgs) errвалор при загрузки " + e.Error);
                }

                if (e.Cancelled)
                {
                    isErrorDownloadFinish = true;

                }

                if (e.Error == null && !e.Cancelled)
                {
                    isSuccesfulDownloadFinish = true;
                }
            }
            catch (Exception err)
            {
                isErrorDownloadFinish = true;
                RegistryWork.saveValueToRegistry(Transmitter.RegisterParameterPercentageName, Transmitter.ErrorValue, Transmitter.RegisterFolderPath);
            }
        }

        /// <summary>
        /// Does nothing, so no call to it has any effect.
        /// </summary>
        public static void WriteToLog(string text)
        {
            //ничего не делаем. Логи нужны для изучения
        }
    }
}
