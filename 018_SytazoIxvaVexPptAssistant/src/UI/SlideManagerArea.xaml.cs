using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Sytazo.IxvaVex.PptAssistant.Controls;

namespace Sytazo.IxvaVex.PptAssistant.UI;

public partial class SlideManagerArea
{
    /// <summary>
    /// 非常见情况下的透明度；目的是给视频进行隔离
    /// </summary>
    public const double DefaultOpacity = 0.3;

    public SlideManagerArea()
    {
        InitializeComponent();
    }
    
    /// <summary>
    /// Adds to the button's Click alongside the reporting handler, so both run on each click.
    /// </summary>
    public event RoutedEventHandler SlideManagerClick
    {
        add
        {
            SlideManagerButton.Click += value;
        }
        remove
        {
            SlideManagerButton.Click -= value;
        }
    }

    /// <summary>
    /// Fades the panel from 1 to DefaultOpacity over 0.5 s; the completed handler then drops the
    /// held value.
    /// </summary>
    public void PlayAutoTransparentAnimation()
    {
        if (Resources["StoryBoard.SmallTransparent"] is Storyboard storyboard)
        {
            storyboard.Begin();
        }
    }

    private void PreviousSlideButton_OnClick(object sender, RoutedEventArgs e)
    {
        PptReporter.ReportEvent("PPT_PreviousPage");
        PptAssistantCommands.PreviousPage?.Execute(null);
    }

    private void SlideManagerButton_OnClick(object sender, RoutedEventArgs e)
    {
        PptReporter.ReportEvent("PPT_Thumbnail");
    }

    private void NextSlideButton_OnClick(object sender, RoutedEventArgs e)
    {
        PptReporter.ReportEvent("PPT_NextPage");
        PptAssistantCommands.NextPage?.Execute(null);
    }

    /// <summary>
    /// Clearing the animation returns Opacity to its local value, which is set to DefaultOpacity first
    /// so the panel stays at 0.3; without this the held animated value would override any later
    /// assignment.
    /// </summary>
    private void StoryBoard_SmallTransparent_OnCompleted(object sender, System.EventArgs e)
    {
        /*
         * 动画完成就重置该值，因为实际业务代表可能会导致动画引导其设定的透明度变化，尽量以动画里设定的值作为优先判定
         * 该问题是因为 https://stackoverflow.com/questions/23500642/animations-and-forced-values-how-to-make-properties-return-to-their-original-v
         */
        Panel.Opacity = DefaultOpacity;
        Panel.BeginAnimation(OpacityProperty, null);
    }
}
