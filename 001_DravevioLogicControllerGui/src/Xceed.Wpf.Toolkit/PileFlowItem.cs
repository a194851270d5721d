/*
 * PileFlowItem wraps one FrameworkElement of a PileFlowPanel and moves, scales and fades it with a
 * single storyboard of five DoubleAnimations. The panel calls StartItemAnimation with offsets,
 * scale targets and a signed index. The size of that index, compared with the panel's
 * FlowItemsCount, sets the z-order, the target opacity and whether the element is hidden. A static
 * counter shared by every item tracks how many storyboards are running. When the last one leaves
 * the Active state, the item whose storyboard ended calls OnAnimationFinished on its own panel.
 */
namespace Xceed.Wpf.Toolkit
{
    #region Using directives

    using System;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Media.Animation;
    using System.Windows.Media.Effects;
    using System.Windows.Threading;
    using System.Timers;

    #endregion

    public class PileFlowItem
    {
        public System.Windows.FrameworkElement Element
        {
            get
            {
                return this.m_element;
            }
        }

        /// <summary>
        /// Set only by HideElement and cleared only by ShowElement, so repeated calls to either one
        /// do nothing.
        /// </summary>
        private bool m_bIsHidden;

        private Xceed.Wpf.Toolkit.PileFlowPanel m_panel;

        private System.Windows.Media.Animation.Storyboard m_storyBoard;

        private System.Windows.FrameworkElement m_element;

        private int m_index;

        private System.Windows.Media.Animation.DoubleAnimation xAnimation;

        private System.Windows.Media.Animation.DoubleAnimation yAnimation;

        private System.Windows.Media.TranslateTransform moveTransform;

        private System.Windows.Media.ScaleTransform scaleTransform;

        private System.Windows.Media.Animation.DoubleAnimation scaleXAnimation;

        private System.Windows.Media.Animation.DoubleAnimation scaleYAnimation;

        private System.Windows.Media.Animation.DoubleAnimation opacityAnimation;

        /// <summary>
        /// True from the moment RestartItemAnimation counts this item into m_iActions until the
        /// clock handler counts it out, so each item is counted at most once.
        /// </summary>
        private bool m_bAnimationStarted;

        /// <summary>
        /// Static, so it is shared across all items of all panels: it counts the items whose
        /// storyboard is currently in flight.
        /// </summary>
        private static int m_iActions;

        public System.Windows.Media.Animation.DoubleAnimation OpacityAnimation
        {
            get
            {
                return this.opacityAnimation;
            }
        }

        public System.Windows.Media.Animation.DoubleAnimation XAnimation
        {
            get
            {
                return this.xAnimation;
            }
        }

        public System.Windows.Media.Animation.DoubleAnimation YAnimation
        {
            get
            {
                return this.yAnimation;
            }
        }

        public System.Windows.Media.Animation.DoubleAnimation WidthAnimation
        {
            get
            {
                return this.scaleXAnimation;
            }
        }

        public System.Windows.Media.Animation.DoubleAnimation HeightAnimation
        {
            get
            {
                return this.scaleYAnimation;
            }
        }

        public System.Windows.Media.TranslateTransform MoveTransform
        {
            get { return moveTransform; }
        }

        public System.Windows.Media.ScaleTransform ScaleTransform
        {
            get { return scaleTransform; }
        }

        public int Index
        {
            get
            {
                return this.m_index;
            }
            // Z-order is refreshed only when the value actually changes.
            set
            {
                if (value != this.m_index)
                {
                    this.m_index = value;
                    this.UpdateZIndex();
                }
            }
        }

        public PileFlowItem(PileFlowPanel parentPanel, System.Windows.FrameworkElement element, int index)
        {
            if (element == null)
                throw new System.ArgumentNullException("element");

            // Gives the element its own name scope, so the names registered below resolve when the
            // storyboard is begun on this element.
            System.Windows.NameScope.SetNameScope(element, new System.Windows.NameScope());
            this.m_panel = parentPanel;
            this.m_element = element;

            System.Windows.Media.TransformGroup toReturn = new System.Windows.Media.TransformGroup();
            this.moveTransform = new System.Windows.Media.TranslateTransform(0, 0);
            // Both transforms pivot at the origin. Because the translate comes first in the group,
            // the scale also scales the offset: X=10 with ScaleX=0.5 gives a final shift of 5.
            this.scaleTransform = new System.Windows.Media.ScaleTransform(1.0, 1.0, 0, 0);

            // The element is registered under its own name so that opacityAnimation can target its
            // Opacity.
            element.RegisterName("opacity", element);
            element.RegisterName("moveTransform", MoveTransform);
            element.RegisterName("scaleTransform", ScaleTransform);
            toReturn.Children.Add(this.moveTransform);
            toReturn.Children.Add(this.scaleTransform);

            element.RenderTransform = toReturn;

            // TimeSpan(100) is 100 ticks. These durations and To values are placeholders that
            // StartItemAnimation and RestartItemAnimation overwrite.
            this.xAnimation = new DoubleAnimation(0, new Duration(new System.TimeSpan(100)));
            this.yAnimation = new DoubleAnimation(0, new Duration(new System.TimeSpan(100)));
            this.scaleXAnimation = new DoubleAnimation(0, new Duration(new System.TimeSpan(100)));
            this.scaleYAnimation = new DoubleAnimation(0, new Duration(new System.TimeSpan(100)));
            this.opacityAnimation = new DoubleAnimation(0, new Duration(new System.TimeSpan(100)));

            Storyboard.SetTargetName(this.xAnimation, "moveTransform");
            Storyboard.SetTargetProperty(this.xAnimation, new PropertyPath(TranslateTransform.XProperty));
            Storyboard.SetTargetName(this.yAnimation, "moveTransform");
            Storyboard.SetTargetProperty(this.yAnimation, new PropertyPath(TranslateTransform.YProperty));
            Storyboard.SetTargetName(this.scaleXAnimation, "scaleTransform");
            Storyboard.SetTargetProperty(this.scaleXAnimation, new PropertyPath(System.Windows.Media.ScaleTransform.ScaleXProperty));
            Storyboard.SetTargetName(this.scaleYAnimation, "scaleTransform");
            Storyboard.SetTargetProperty(this.scaleYAnimation, new PropertyPath(System.Windows.Media.ScaleTransform.ScaleYProperty));
            Storyboard.SetTargetName(this.opacityAnimation, "opacity");
            Storyboard.SetTargetProperty(this.opacityAnimation, new PropertyPath(UIElement.OpacityProperty));

            this.m_storyBoard = new Storyboard();
            // Fires whenever the storyboard clock changes state; the handler uses it to detect the
            // end of the animation.
            this.m_storyBoard.CurrentStateInvalidated += new System.EventHandler(m_storyBoard_CurrentStateInvalidated);
            this.m_storyBoard.Children.Add(this.xAnimation);
            this.m_storyBoard.Children.Add(this.yAnimation);
            this.m_storyBoard.Children.Add(this.scaleXAnimation);
            this.m_storyBoard.Children.Add(this.scaleYAnimation);
            this.m_storyBoard.Children.Add(this.opacityAnimation);

            // Assigned to the field directly, not through Index, so no z-index is set during
            // construction.
            this.m_index = index;
        }

        public void StartItemAnimation(double offsetX, double offsetY, double scaleWidth, double scaleHeight, double duration, int index, double moveRatio, double decelerationRatio)
        {
            this.Index = index;
            // Called explicitly because the Index setter skips the update when the index is
            // unchanged.
            this.UpdateZIndex();

            // X and Y are relative to the previous target, while scale is absolute: a To of 100
            // with offsetX -50 becomes 50.
            this.XAnimation.To += offsetX;
            this.YAnimation.To += offsetY;
            this.WidthAnimation.To = scaleWidth;
            this.HeightAnimation.To = scaleHeight;
            // With FlowItemsCount 3, index -3 stays opaque and index 4 fades to 0.
            double animationOpacity = Math.Abs(index) > this.m_panel.FlowItemsCount ? 0 : 1;
            this.OpacityAnimation.To = animationOpacity;

            if (this.m_bIsHidden && Math.Abs(index) <= this.m_panel.FlowItemsCount)
            {
                // A hidden element that comes back into range is made visible before it animates
                // in.
                ShowElement();
            }
            else if (Math.Abs(index) > this.m_panel.FlowItemsCount && duration == 0)
            {
                // Out-of-range items are hidden only for an instant change; with a nonzero
                // duration they just fade out and stay Visible.
                this.HideElement();
            }
            this.RestartItemAnimation(duration, moveRatio, decelerationRatio);

            if (duration == 0)
            {
                // Jumps straight to the end values, so a zero duration takes effect at once.
                this.m_storyBoard.SkipToFill(this.Element);
            }
        }

        public void RestartItemAnimation(double duration, double moveRatio, double decelerationRatio)
        {
            // A storyboard already in flight is paused rather than counted again; otherwise this
            // item joins the running count.
            if (this.m_bAnimationStarted)
            {
                this.m_storyBoard.Pause(this.Element);
            }
            else
            {
                PileFlowItem.m_iActions++;
                this.m_bAnimationStarted = true;
            }

            // Durations are in milliseconds and apply to the storyboard and every child: 300 gives
            // a 300 ms animation.
            this.m_storyBoard.Duration = new Duration(TimeSpan.FromMilliseconds(duration));

            foreach (Timeline t in this.m_storyBoard.Children)
            {
                t.Duration = new Duration(TimeSpan.FromMilliseconds(duration));
            }

            this.m_storyBoard.DecelerationRatio = decelerationRatio;
            this.m_storyBoard.SpeedRatio = 1;
            // SnapshotAndReplace continues from the current animated values, since the animations
            // set no From. The controllable flag is what allows the later Pause, SkipToFill,
            // SetSpeedRatio and GetCurrentProgress calls on this element.
            this.m_storyBoard.Begin(this.Element, HandoffBehavior.SnapshotAndReplace, true);
            // The speed is set on the running clock after Begin; the SpeedRatio property was reset
            // to 1 above.
            this.m_storyBoard.SetSpeedRatio(this.Element, moveRatio);
        }

        public void UpdateZIndex()
        {
            // With FlowItemsCount 3: index 0 gives 4, ±3 gives 1, ±4 gives 0, and ±5 or further
            // gives a negative value, which is clamped to -1.
            int toReturn = this.m_panel.FlowItemsCount + 1 - Math.Abs(this.Index);
            toReturn = toReturn < 0 ? -1 : toReturn;

            this.OnZIndexChanged(toReturn);
        }

        public void SetSpeedRatio(double ratio)
        {
            // Ignored unless this item's storyboard is counted as running.
            if (this.m_bAnimationStarted)
            {
                this.m_storyBoard.SetSpeedRatio(this.Element, ratio);
            }
        }

        /// <summary>
        /// Returns the storyboard's progress, or 0 when it has not started, reports no value, or
        /// the query throws.
        /// </summary>
        public double GetAnimationProgress()
        {
            double toReturn = 0;
            if (this.m_bAnimationStarted)
            {
                try
                {
                    var progress = this.m_storyBoard.GetCurrentProgress(this.Element);
                    toReturn = progress.HasValue ? progress.Value : 0;
                }
                catch
                {
                }
            }
            return toReturn;
        }

        /// <summary>
        /// Virtual hook; the default writes Panel.ZIndex on the element when there is one.
        /// </summary>
        public virtual void OnZIndexChanged(int zIndex)
        {
            if (this.m_element != null)
            {
                Panel.SetZIndex(this.m_element, zIndex);
            }
        }

        public void HideElement()
        {
            if (!this.m_bIsHidden)
            {
                this.Element.Visibility = Visibility.Hidden;
                this.m_bIsHidden = true;
            }
        }

        public void ShowElement()
        {
            if (this.m_bIsHidden)
            {
                this.Element.Visibility = Visibility.Visible;
                this.m_bIsHidden = false;
                // Asks the panel to lay out again now that the element is visible.
                this.m_panel.InvalidateArrange();
            }
        }

        private void m_storyBoard_CurrentStateInvalidated(object sender, EventArgs e)
        {
            Clock clock = sender as Clock;
            // Any state other than Active, such as Filling or Stopped, ends this item's run; the
            // last item to finish notifies its panel.
            if (clock != null && this.m_bAnimationStarted && clock.CurrentState != ClockState.Active)
            {
                this.m_bAnimationStarted = false;
                PileFlowItem.m_iActions--;
                if (PileFlowItem.m_iActions == 0)
                {
                    this.m_panel.OnAnimationFinished();
                }
            }
        }
    }
}
