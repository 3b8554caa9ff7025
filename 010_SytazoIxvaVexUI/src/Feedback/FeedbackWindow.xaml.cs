/*
 * Window hosting the feedback view next to a list of up to three popular help questions fetched
 * from a web service. It shows and hides a loading overlay on the view's BeginLoading and
 * EndLoading events, and on FeedbackCompleted shows a success notice and closes. Question buttons
 * and the More button open links in the external browser.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Sytazo.IxvaVex.Api;
using Sytazo.IxvaVex.Foundation;
using Sytazo.IxvaVex.Foundation.Feedback;
using Sytazo.IxvaVex.UI.Helpers;
using Sytazo.IxvaVex.Utils;
using Button = System.Windows.Controls.Button;

namespace Sytazo.IxvaVex.UI.Feedback;

/// <summary>
/// FeedbackWindow.xaml 的交互逻辑
/// </summary>
public partial class FeedbackWindow : Window
{
    /// <summary>
    /// Initializes a new instance of the <see cref="FeedbackWindow"/> class.
    /// </summary>
    public FeedbackWindow()
    {
        this.InitializeComponent();

        // Started without awaiting, so the constructor returns before the request completes and
        // the list fills in later.
        LoadHotQuestions();
    }

    /// <summary>
    /// 加载源时触发
    /// </summary>
    /// <param name="e">e</param>
    protected override void OnSourceInitialized(System.EventArgs e)
    {
        // Runs once the window has a native handle, which the screen lookup in WindowHelper needs;
        // true makes it scale MinHeight instead of Height.
        WindowHelper.ScaleWindowByScreenResolution(this, this.RootScaleTransform, true);
        base.OnSourceInitialized(e);
    }

    private async Task LoadHotQuestions()
    {
        var hotUserQuestions = new List<HotUserQuestion>();

        var response = await SiaWebServiceFactory.ServiceWithoutToken.GetAsync<GetHotUserQuestionResponse>(new GetHotUserQuestionRequest());
        if (response.Success)
        {
            // Only the first three entries are shown, and More appears only when the service
            // returned more than three; on a failed response the list is left empty.
            var hot = response.HotHelpers.Take(3).Select(i => new HotUserQuestion
            {
                Id = i.Id,
                Name = i.Name,
                Url = i.Url,
            });

            hotUserQuestions.AddRange(hot);
            if (response.HotHelpers.Count > 3)
            {
                this.MoreButton.Visibility = Visibility.Visible;
            }
        }

        this.HotQuestionListControl.ItemsSource = hotUserQuestions;
    }

    private void HotQuestion_OnClick(object sender, RoutedEventArgs e)
    {
        if (sender is Button button)
        {
            // Each question button's DataContext is the HotUserQuestion it shows.
            if (button.DataContext is HotUserQuestion item)
            {
                ShowUserHelpUrl(item.Url);
            }
        }
    }

    private void TheFeedBackView_OnFeedBackCompleted(object sender, System.EventArgs e)
    {
        // The notice targets the owner because this window closes immediately after.
        SIA.Notification.ShowInfo(Windows.Localization.Lang.Get("Lang.FeedbackWindow.SubmitSucceed"), Owner);
        this.Close();
    }

    private void CloseButton_Click(object sender, RoutedEventArgs e)
    {
        this.Close();
    }

    private static void ShowUserHelpUrl(string url)
    {
        Explorer.OpenLink(url);
    }

    private void MoreButton_OnClick(object sender, RoutedEventArgs e)
    {
        SIA.Collection.ReportEvent("Connect_Feedback_more");
        Explorer.OpenLink("https://help.example/assistant/hot-questions");
    }

    private void TheFeedBackView_OnBeginLoading(object sender, System.EventArgs e)
    {
        this.LoadingGrid.Visibility = Visibility.Visible;
    }

    private void TheFeedBackView_OnEndLoading(object sender, System.EventArgs e)
    {
        this.LoadingGrid.Visibility = Visibility.Collapsed;
    }
}
