/*
 * Code-behind for the feedback form. The constructor fills in the email from the license state and
 * picks a language code. Send validates email, topic, message and language, posts them as a
 * multipart form, and reports the JSON reply in message boxes. The window closes only when the
 * reply has a "message" field.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Media.Imaging;

using Language = MultiLan.ResourceConfigurator;

using License = license.License;

namespace Support.View
{
    /// <summary>
    /// Опросный лист
    /// </summary>
    public partial class SupportWindow
    {
        /// <summary>
        /// Иконка окружения.
        /// </summary>
        public BitmapImage EnvironmentIcon => MultiLan.ResourceConfigurator.Icon;
        
        /// <summary>
        /// Регулярное выражение для проверки email
        /// </summary>
        private static readonly Regex
            CheckEmail = new Regex(@"^(([^<>()[\]\\.,;:\s@\""]+(\.[^<>()[\]\\.,;:\s@\""]+)*)|(\"".+\""))@((\[[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}\])|(([a-zA-Z\-0-9]+\.)+[a-zA-Z]{2,}))$", RegexOptions.Compiled);
        
        /// <summary>
        /// Регулярное выражение для проверки мата или других неподходящих выражений в теме письма
        /// </summary>
        private static readonly Regex
            CheckDescription = new Regex(@"(^.*(\#мат|\#констр|\#перепис|\#др).*)|(.*(\#мат|\#констр|\#перепис|\#др).*$)", RegexOptions.Compiled);
        
        /// <summary>
        /// Регулярное выражение для проверки мата или других неподходящих выражений в тексте сообщения
        /// </summary>
        private static readonly Regex
            CheckMessage = new Regex(@"(^.*(\#мат|\#констр|\#перепис|\#др).*)|(.*(\#мат|\#констр|\#перепис|\#др).*$)", RegexOptions.Compiled);
        
        /// <summary>
        /// Регулярное выражение для проверки кода языка
        /// </summary>
        private static readonly Regex
            CheckLang = new Regex(@"^(ru|en|uk|uk-UA)$", RegexOptions.Compiled);
        
        /// <summary>
        /// Текущий язык
        /// </summary>
        private string langCode;
        
        /// <summary>
        /// Какие вкладки установлены
        /// </summary>
        private List<String> installed_tabs = new List<String>();
        
        /// <inheritdoc />
        public SupportWindow()
        {
            InitializeComponent();
            // Bindings resolve against this window, so properties such as EnvironmentIcon are
            // reachable from the markup.
            DataContext = this;
            License.ExportState state = license.License.GetState();
            // A null license state leaves the email box unset instead of throwing.
            this.emailBox.Text = state?.email;
            // Two-letter code: "ru-RU" gives "ru" and "uk-UA" gives "uk".
            this.langCode = System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
            // For "uk" the full culture name decides: "uk-UA" is kept as "uk-UA", and any other
            // Ukrainian culture stays "uk".
            if( this.langCode == "uk")
                if( System.Globalization.CultureInfo.CurrentUICulture.Name == "uk-UA")
                    this.langCode = "uk-UA";
                else
                    this.langCode = "uk";
            // A code outside the allowed set, such as "de", is replaced so that Send's language
            // check normally passes.
            if (!CheckLang.IsMatch(this.langCode))
                this.langCode = "en";
        }
        
        /// <summary>
        /// Обработка запроса на отправку.
        /// </summary>
        private async void Send(object sender, RoutedEventArgs e)
        {
            var email = this.emailBox.Text.Trim();
            var topic = this.subjectBox.Text.Trim();
            var message = this.messageBox.Text.Trim();
            // The user-agent field carries the OS version string, not a Revit version.
            var userAgent = $"Revit {System.Environment.OSVersion}";
            // The anchored pattern needs a local part, "@" and either dotted domain labels ending
            // in two or more letters or a bracketed IPv4 literal.
            if (!CheckEmail.IsMatch(email))
            {
                MessageBox.Show("Invalid email address. Please, check the sender's address.",
                    "Not sent", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            if (String.IsNullOrWhiteSpace(topic))
            {
                MessageBox.Show("Message without topic will be ignored.", "Not sent",
                    MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            if (String.IsNullOrWhiteSpace(message))
            {
                MessageBox.Show("Message body can't be empty.",
                    "Not sent", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            // Rejects topics over 200 characters or containing "#мат", "#констр", "#перепис" or
            // "#др"; without Multiline, "." does not cross newlines, so the pattern only finds a
            // token on the first or last line.
            if (topic.Length > 200 || CheckDescription.IsMatch(topic))
            {
                MessageBox.Show("Tags or Links are not allowed in topic line",
                    "Not sent", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            };
            // Same token pattern as the topic check, with a 5000-character limit.
            if(message.Length > 5000 || CheckMessage.IsMatch(message))
            {
                MessageBox.Show("Tags or Links are not allowed in message body",
                    "Not sent", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            // Only "ru", "en", "uk" or "uk-UA" pass. Other UI languages are sent as "en".
            if (!CheckLang.IsMatch(langCode))
            {
                MessageBox.Show($"Invalid lang code: '{langCode}'", "Not sent", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            // Five form fields; the field names are what the endpoint reads.
            MultipartFormDataContent content = new MultipartFormDataContent
            {
                { new StringContent(email), "email" },
                { new StringContent(topic), "topic" },
                { new StringContent(message), "message" },
                { new StringContent(langCode), "lang" },
                { new StringContent(userAgent), "user-agent" }
            };
            try
            {
                // A new client per send, disposed when the request and reply are handled.
                using (HttpClient client = new HttpClient())
                {
                    string url = "http://sendmail.apps.example/index.php";
                    // The await resumes on the UI thread's captured context, so the message boxes
                    // and Close below run there.
                    HttpResponseMessage response = await client.PostAsync(url, content);
                    // Only 404 is handled separately; any other status still has its body parsed
                    // as JSON.
                    if (response.StatusCode == System.Net.HttpStatusCode.NotFound)
                    {
                        MessageBox.Show("Api is not found. Check endpoint definition.",
                            "Api not found", MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }
                    string responseString = await response.Content.ReadAsStringAsync();
                    try
                    {
                        var jsonPart = responseString;
                        // Non-JSON text or a non-object payload throws a JsonException subtype,
                        // which the inner catch handles.
                        var json = Newtonsoft.Json.Linq.JObject.Parse(jsonPart);
                        // When both keys are present, "error" wins and the window stays open.
                        if (json["error"] != null)
                        {
                            MessageBox.Show(json["error"].ToString(), "Error sending letter", MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                        else if (json["message"] != null)
                        {
                            MessageBox.Show(json["message"].ToString(), "Message has been sent", MessageBoxButton.OK, MessageBoxImage.Information);
                            // Closes only on success; every other result keeps the form open so
                            // the user can resend.
                            this.Close();
                        }
                        else
                        {
                            // Должен отдавать 'message' или 'error'.
                            MessageBox.Show($"Unexpected result payload: \n{responseString}", "Mail sending to 'service' failed", MessageBoxButton.OK, MessageBoxImage.Warning);
                        }
                    }
                    catch (Newtonsoft.Json.JsonException ex)
                    {
                        // Expected feedback payload (unable to parse JSON):
                        MessageBox.Show($"Feedback endpoint not returned valid payload: \n{responseString}", "Error sending-Api", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
            }
            catch (HttpRequestException error)
            {
                // Network errors and timeouts are caught here. Other exceptions leave this async void
                // handler on the UI dispatcher.
                MessageBox.Show($"Error sending-network: {error.Message}", "Error sending", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            catch (System.Threading.Tasks.TaskCanceledException error)
            {
                // HttpClient reports its timeout (100 seconds by default) as a
                // TaskCanceledException, which is shown like a network error.
                MessageBox.Show($"Error sending-network: {error.Message}", "Error sending", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }
}
