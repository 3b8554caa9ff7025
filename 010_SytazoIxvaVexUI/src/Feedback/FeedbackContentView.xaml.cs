/*
 * User control for composing and sending feedback: the user types text, attaches up to four image
 * files, enters a phone number and may include logs. The UploadImages collection is shared by the
 * upload and remove handlers and the image list, and SetUploadButtonEnabled runs after each change
 * to keep the upload button in step with the count. Sending validates input first, then raises
 * BeginLoading, copies images to temp files, optionally attaches logs and calls
 * SIA.Collection.FeedBack, whose callback raises EndLoading and then either FeedbackCompleted or
 * re-enables the send button.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using Sytazo.DotNet.DataCollection.Utils;
using Sytazo.IO;
using Sytazo.QrCode;
using Sytazo.IxvaVex.Api;
using Sytazo.IxvaVex.Foundation;
using Sytazo.IxvaVex.UI.Controls;
using Sytazo.IxvaVex.Utils;
using Sytazo.Windows.Localization;
using Button = System.Windows.Controls.Button;
using Image = System.Windows.Controls.Image;
using UserControl = System.Windows.Controls.UserControl;

namespace Sytazo.IxvaVex.UI.Feedback;

/// <summary>
/// FeedbackContentView.xaml 的交互逻辑
/// </summary>
public partial class FeedbackContentView : UserControl
{
    /// <summary>
    /// TextLastLength
    /// </summary>
    public static readonly DependencyProperty TextLastLengthProperty = DependencyProperty.Register(
        "TextLastLength", typeof(int), typeof(FeedbackContentView), new PropertyMetadata(0));

    /// <summary>
    /// Initializes a new instance of the <see cref="FeedbackContentView"/> class.
    /// </summary>
    public FeedbackContentView()
    {
        this.InitializeComponent();
        this.UploadImages = new ObservableCollection<string>();
        this.ImagesControl.ItemsSource = this.UploadImages;
        // Starts at the full MaxLength so the remaining-characters display is right before any
        // typing; TextChanged keeps it current afterwards.
        this.TextLastLength = this.ContentTextBox.MaxLength;

        this.ContentTextBox.TextChanged += this.ContentTextBox_TextChanged;
        this.Loaded += (s, e) =>
        {
            this.ContentTextBox.Focus();
            // Puts the caret after any text already present when the view appears.
            this.ContentTextBox.CaretIndex = this.ContentTextBox.Text.Length;
        };

        // The QR image encodes the configured short link with the application version added as a
        // query parameter, and is generated once at construction.
        this.QrCodeImage.Source = QrCoder.Make($"{SIA.AppConfigurator.Of<FeedbackConfiguration>().QrCodeShortLink}?version={SIA.AppInfo.Version}");
    }

    /// <summary>
    /// FeedbackPopup完成反馈后触发。
    /// </summary>
    public event EventHandler FeedbackCompleted;

    /// <summary>
    /// FeedbackPopup开始反馈后触发。
    /// </summary>
    public event EventHandler BeginLoading;

    /// <summary>
    /// FeedbackPopup反馈结束后触发。
    /// </summary>
    public event EventHandler EndLoading;

    /// <summary>
    /// Holds the chosen source file paths; it is the ItemsSource of ImagesControl, so adding or
    /// removing a path updates the image list directly.
    /// </summary>
    private ObservableCollection<string> UploadImages
    {
        get;
    }

    /// <summary>
    /// Gets or sets 文本还有多少能输入的长度
    /// </summary>
    public int TextLastLength
    {
        get => (int)GetValue(TextLastLengthProperty);
        set => SetValue(TextLastLengthProperty, value);
    }

    private void ContentTextBox_TextChanged(object sender, TextChangedEventArgs e)
    {
        // Clamped at 0 because the result can go negative, for example when MaxLength is 0, which
        // WPF treats as no limit.
        var lastLength = this.ContentTextBox.MaxLength - ContentTextBox.Text.Length;
        this.TextLastLength = lastLength > 0 ? lastLength : 0;
    }

    private void ImageItem_OnClick(object sender, RoutedEventArgs e)
    {
        if (sender is FrameworkElement btn)
        {
            // Each image item's DataContext is its path string; Remove leaves the collection
            // unchanged if the path is absent.
            var path = btn.DataContext as string;
            this.UploadImages.Remove(path);
            SetUploadButtonEnabled();
        }
    }

    private void UploadButton_OnClick(object sender, RoutedEventArgs e)
    {
        SIA.Collection.ReportEvent("Connect_Feedback_UploadPicture");
        var dialog = FileUtil.GetOpenBitmapImageDialog();
        dialog.Multiselect = true;

        var result = dialog.ShowDialog();
        if (result == true)
        {
            foreach (var path in dialog.FileNames)
            {
                // Stops at four images: once full, the remaining chosen files are skipped and one
                // notice is shown. Example: with two attached and three chosen, two are added and
                // the third triggers the notice.
                if (this.UploadImages.Count < 4)
                {
                    // A path already attached is skipped, so choosing the same file twice keeps a
                    // single entry.
                    if (!this.UploadImages.Contains(path))
                    {
                        this.UploadImages.Add(path);
                    }
                }
                else
                {
                    SIA.Notification.ShowInfo(Lang.Get("Lang.FeedbackWindow.ImageRestrict"), Window.GetWindow(this));
                    break;
                }
            }

            SetUploadButtonEnabled();
        }
    }

    private void SetUploadButtonEnabled()
    {
        // Uses the same limit of four as UploadButton_OnClick.
        this.UploadButton.IsEnabled = this.UploadImages.Count < 4;
    }

    private async void SendButton_OnClick(object sender, RoutedEventArgs e)
    {
        SIA.Collection.ReportEvent("Connect_Feedback_Submit");
        // Disabled first to block repeat clicks; each early return below re-enables it, and after
        // a successful send it stays disabled.
        this.SendButton.IsEnabled = false;
        var content = this.ContentTextBox.Text.Trim();
        if (string.IsNullOrWhiteSpace(content))
        {
            SIA.Notification.ShowInfo(Lang.Get("Lang.FeedbackWindow.NoCharacter"), Window.GetWindow(this));
            this.SendButton.IsEnabled = true;
            return;
        }

        var phone = this.PhoneTextBox.Text;
        if (string.IsNullOrWhiteSpace(phone))
        {
            SIA.Notification.ShowInfo(Lang.Get("Lang.FeedbackWindow.NoPhoneNumber"), Window.GetWindow(this));
            this.SendButton.IsEnabled = true;
            return;
        }

        if (RegexUtilities.IsValidPhoneNumber(phone) == false)
        {
            SIA.Notification.ShowInfo(Lang.Get("Lang.FeedbackWindow.InvalidPhoneNumber"), Window.GetWindow(this));
            this.SendButton.IsEnabled = true;
            return;
        }

        // Raised only after all checks pass, so rejected input never shows the loading state.
        this.BeginLoading?.Invoke(this, EventArgs.Empty);

        // The title is built from the trimmed text before BuildContent extends it.
        var title = this.BuildTitle(content);
        content = this.BuildContent(content);

        // Copy failures do not stop the send: their messages are appended to the body and only the
        // copied files are uploaded.
        var uploadImages = this.GetTempImageFiles(out var errorMessage);
        if (!string.IsNullOrEmpty(errorMessage))
        {
            content = content + "\r\nCopyImageError：" + errorMessage;
        }

        if (this.AppendLogCheckBox.IsChecked == true)
        {
            // The log attachment is awaited so the content it returns is what gets sent.
            content = await LogFileHandler.AttachLogFile(content);
        }

        SIA.Collection.FeedBack(
            title,
            content,
            phone,
            uploadImages,
            (succeed) =>
            {
                Log.Info($"发送日志结果：{succeed}");
                // EndLoading is raised on both outcomes; only a failure re-enables the send button
                // so the user can retry.
                this.EndLoading?.Invoke(this, EventArgs.Empty);
                if (succeed)
                {
                    this.FeedbackCompleted?.Invoke(this, EventArgs.Empty);
                }
                else
                {
                    this.SendButton.IsEnabled = true;
                    SIA.Notification.ShowInfo(Lang.Get("Lang.FeedbackWindow.SubmitFailed"), Window.GetWindow(this));
                }
            });
    }

    private List<string> GetTempImageFiles(out string errorMessage)
    {
        var uploadImages = new List<string>();
        errorMessage = "";

        foreach (var item in this.UploadImages)
        {
            // Each copy gets a new GUID name with a .png extension in the temp folder whatever the
            // source format, so sources with the same name do not clash.
            var targetPath = System.IO.Path.Combine(SIA.Path.GetTempFolder(), Guid.NewGuid().ToString("N") + ".png");
            try
            {
                File.Copy(item, targetPath);

                uploadImages.Add(targetPath);
            }
            catch (Exception exception)
            {
                Log.Warn("拷贝图片到临时文件夹失败", exception);
                // Messages are joined with a trailing separator, so two failures give "A、B、".
                errorMessage = errorMessage + exception.Message + "、";
            }
        }

        return uploadImages;
    }

    private string BuildTitle(string content)
    {
        var prefix = string.Empty;

        if (this.AppendLogCheckBox.IsChecked == true)
        {
            prefix += " [含日志]";
        }

        var title = content;

        // Text over 180 characters is cut to 180 and suffixed with "...", so 200 characters give a
        // 183-character title.
        if (title.Length > 180)
        {
            title = title.SubstringSafe(0, 180) + "...";
        }

        // Without the log prefix the title starts with the separating space.
        return prefix + " " + title;
    }

    private string BuildContent(string content)
    {
        var sb = new StringBuilder(content);
        // A space and a line break follow the text, then the log tag when logs are included.
        sb.Append(" ");
        sb.AppendLine();

        if (this.AppendLogCheckBox.IsChecked == true)
        {
            sb.Append("#含日志 ");
        }

        return sb.ToString();
    }

    private void ScanButton_OnClick(object sender, RoutedEventArgs e)
    {
        SIA.Collection.ReportEvent("Connect_Feedback_Scan");
        this.QrCodePopup.IsOpen = true;
    }
}
