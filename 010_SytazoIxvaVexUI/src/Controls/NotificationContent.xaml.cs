/*
 * Builds the body of a notification: a main message line, then either a detail text with an
 * optional tooltip or any detail element, plus an optional minimum size for the message panel.
 * Both constructors store content and detail in _logMessage so that ToString can describe the
 * notification in logs. Both constructors finish with SetMinimumPanel.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Sytazo.IxvaVex.UI.Controls
{
    /// <summary>
    /// NotificationContent.xaml 的交互逻辑
    /// </summary>
    public partial class NotificationContent : UserControl
    {
        public static readonly DependencyProperty ToolTipTextProperty
            = DependencyProperty.Register("ToolTipText", typeof(String), typeof(NotificationContent),
                new PropertyMetadata(OnToolTipTextChanged));

        public String ToolTipText
        {
            get { return (String) GetValue(ToolTipTextProperty); }
            set { SetValue(ToolTipTextProperty, value); }
        }


        private static void OnToolTipTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is NotificationContent content)
            {
                if (e.NewValue != null)
                {
                    content.ToolTipText = e.NewValue.ToString();
                }
            }
        }

        /// <summary>
        /// Holds "content;detail;" for ToString; for example, the text constructor called with
        /// "Saved" and "2 files" stores "Saved;2 files;".
        /// </summary>
        private string _logMessage = "";

        /// <param name="content">标题</param>
        /// <param name="detail">详情</param>
        /// <param name="minHight">弹窗内容最小高度</param>
        /// <param name="minWith">弹窗内容最小宽度</param>
        /// <param name="toolTip">设置 ToolTip 则启用左侧提示图标并添加悬浮显示</param>
        public NotificationContent(string content, string detail,int minHight=0,int minWith=0,string toolTip=null)
        {
            InitializeComponent();
            _logMessage = content + ";" + detail + ";";
            // Makes bindings on the sub-message block resolve against this control instead of an
            // inherited data context.
            this.SubMessageTextBlock.DataContext = this;
            this.MessageTextBlock.Text = content;
            // A null or empty detail collapses the detail line so it takes no space.
            if (String.IsNullOrEmpty(detail))
                this.SubMessageTextBlock.Visibility = Visibility.Collapsed;
            else
            {
                this.SubMessageTextBlock.Visibility = Visibility.Visible;
                this.SubMessageTextBlock.Text = detail;

            }
            // 添加提示图标（最大宽度由背景图片决定）
            if (!String.IsNullOrWhiteSpace(toolTip))
            {
                // The tooltip text goes through the dependency property, and the detail width is
                // capped at SubMessageMaxWidth, which is 360.
                ToolTipText = toolTip;
                this.SubMessageTextBlock.MaxWidth = SubMessageMaxWidth;
            }
            else
            {
                // Without a tooltip, any ToolTip on the detail block is cleared so nothing shows
                // on hover.
                this.SubMessageTextBlock.ToolTip = null;
            }

            SetMinimumPanel(minHight,minWith);


        }
        
        public NotificationContent(string content, UIElement detail, int minHight = 0, int minWith = 0)
        {
			InitializeComponent();
            _logMessage = $"{content};{detail};";
			MessageTextBlock.Text = content;
            // A null detail leaves CustomGrid as the XAML defines it and adds nothing to it.
            if (detail != null)
            {
				CustomGrid.Visibility = Visibility.Visible;
				CustomGrid.Children.Add(detail);

			}
			SetMinimumPanel(minHight, minWith);
		}
        private void SetMinimumPanel(int minHight, int minWith)
        {
            // Zero or negative values leave the XAML minimums untouched; for example, (0, 200)
            // sets only MinWidth to 200.
            if (minHight > 0)
            {
                this.MessageStackPanel.MinHeight = minHight;
            }
            if(minWith>0)
                this.MessageStackPanel.MinWidth = minWith;
        }

        public override string ToString()
        {
            return $"[{base.ToString()}] {_logMessage}";
        }

        private const double SubMessageMaxWidth = 360;
    }
}
