/*
 * Shows its content on demand and fades it out after a delay, by default 5 seconds before a
 * 2-second fade. PopIn marks the control popped in, plays an optional pop-in storyboard and then
 * starts a timer. When the timer elapses with the mouse away, opacity animates from 1 to 0, after
 * which IsPoppedIn clears and FadeOutCompleted is raised. Hovering stops the countdown or the
 * running fade, and leaving restarts the countdown, unless Hide has forced the fade. Timer ticks
 * arrive off the UI thread and are marshalled through the dispatcher.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Timers;

#pragma warning disable 1591

namespace Ralbevio.LannoRex.Dna.UI.Controls
{
	internal class PopInFadeOutControl : Decorator, IDisposable
	{
		public static DependencyProperty FadeoutDelayProperty =
			DependencyProperty.Register("FadeoutDelay", typeof (Duration),
			                            typeof (PopInFadeOutControl),
			                            new FrameworkPropertyMetadata(new Duration(new TimeSpan(0, 0, 5)),
			                                                          OnFadeoutDelayChanged));

		public static DependencyProperty FadeoutTimeProperty =
			DependencyProperty.Register("FadeoutTime", typeof (Duration),
			                            typeof (PopInFadeOutControl),
			                            new FrameworkPropertyMetadata(new Duration(new TimeSpan(0, 0, 2))));

		public static DependencyProperty PopInStoryboardProperty =
			DependencyProperty.Register("PopInStoryboard", typeof (Storyboard),
			                            typeof (PopInFadeOutControl),
			                            new FrameworkPropertyMetadata(null));

		public static DependencyProperty PopInStoryboardContextProperty =
			DependencyProperty.Register("PopInStoryboardContext", typeof (FrameworkElement),
			                            typeof (PopInFadeOutControl),
			                            new FrameworkPropertyMetadata(null));


		/// <summary>
		/// IsPoppedIn is registered read-only so only this class can set it; IsPoppedInProperty
		/// exposes it for binding.
		/// </summary>
		private static DependencyPropertyKey IsPoppedInPropertyKey =
			DependencyProperty.RegisterReadOnly("IsPoppedIn", typeof (bool), typeof (PopInFadeOutControl),
			                                    new FrameworkPropertyMetadata(false));

		public static DependencyProperty IsPoppedInProperty = IsPoppedInPropertyKey.DependencyProperty;

		#region constructor

		public PopInFadeOutControl()
		{
			mFadeoutStoryboard = new Storyboard();
			DoubleAnimation fadeout = new DoubleAnimation();
			fadeout.From = 1;
			fadeout.To = 0;
			Binding b = new Binding("FadeoutTime");
			b.Source = this;
			BindingOperations.SetBinding(fadeout, Timeline.DurationProperty, b);
			Storyboard.SetTarget(fadeout, this);
			Storyboard.SetTargetProperty(fadeout, new PropertyPath(OpacityProperty));
			mFadeoutStoryboard.Children.Add(fadeout);
			mFadeoutStoryboard.Completed += mFadeoutStoryboard_Completed;
		}

		#endregion

		#region IDisposable implementation

		public void Dispose()
		{
			destroyTimer();
		}

		#endregion

		public Duration FadeoutDelay
		{
			get { return (Duration) GetValue(FadeoutDelayProperty); }
			set { SetValue(FadeoutDelayProperty, value); }
		}

		public Duration FadeoutTime
		{
			get { return (Duration) GetValue(FadeoutTimeProperty); }
			set { SetValue(FadeoutTimeProperty, value); }
		}

		public Storyboard PopInStoryboard
		{
			get { return (Storyboard) GetValue(PopInStoryboardProperty); }
			set { SetValue(PopInStoryboardProperty, value); }
		}

		public FrameworkElement PopInStoryboardContext
		{
			get { return (FrameworkElement) GetValue(PopInStoryboardContextProperty); }
			set { SetValue(PopInStoryboardContextProperty, value); }
		}

		public bool IsPoppedIn
		{
			get { return (bool) GetValue(IsPoppedInProperty); }
			private set { SetValue(IsPoppedInPropertyKey, value); }
		}

		private static void OnFadeoutDelayChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			((PopInFadeOutControl) d).resetInterval();
		}

		public void PopIn()
		{
			if (!IsPoppedIn)
			{
				// Stopping the fade removes its animation, so opacity returns to its base value
				// before the pop-in.
				mFadeoutStoryboard.Stop();
				IsPoppedIn = true;

				destroyTimer();

				if (PopInStoryboard != null)
				{
					mWatchedStoryboard = PopInStoryboard;
					mWatchedStoryboardContext = PopInStoryboardContext;
					// The storyboard and its context are kept because Hide seeks this same
					// instance and the Completed handler unsubscribes from it. It is begun
					// controllable so it can be sought, and the countdown starts only when it
					// completes.
					PopInStoryboard.Completed += PopInStoryboard_Completed;
					PopInStoryboard.Stop(mWatchedStoryboardContext);
					PopInStoryboard.Begin(mWatchedStoryboardContext, true);
				}
				else
					resetFadeOut();
			}
			else
			{
				// When already popped in and no timer exists, the fade may be running, so it is
				// stopped. The countdown then restarts from its full delay.
				if (mFadeoutTimer == null)
					mFadeoutStoryboard.Stop();
				resetFadeOut();
			}
		}

		public void Hide()
		{
			if (IsPoppedIn)
			{
				destroyTimer();
				// The fade is forced regardless of the mouse until mFadeoutStoryboard_Completed
				// clears this flag.
				mOverrideMouse = true;

				// Seeking the pop-in storyboard to its explicit duration makes it complete. Its
				// Completed handler then starts the fade at once because mOverrideMouse is set.
				if (mWatchedStoryboard != null)
					mWatchedStoryboard.Seek(mWatchedStoryboardContext, mWatchedStoryboard.Duration.HasTimeSpan ? mWatchedStoryboard.Duration.TimeSpan : default(TimeSpan), TimeSeekOrigin.BeginTime);
				else
					mFadeoutStoryboard.Begin();
			}
		}

		private void PopInStoryboard_Completed(object sender, EventArgs e)
		{
			mWatchedStoryboard.Completed -= PopInStoryboard_Completed;
			mWatchedStoryboard = null;

			if (mOverrideMouse)
				mFadeoutStoryboard.Begin();
			else
				resetFadeOut();
		}

		private void mFadeoutStoryboard_Completed(object sender, EventArgs e)
		{
			IsPoppedIn = false;
			mOverrideMouse = false;

			OnFadeOutCompleted(EventArgs.Empty);
		}

		protected override void OnMouseEnter(MouseEventArgs e)
		{
			base.OnMouseEnter(e);

			if (IsPoppedIn && !mOverrideMouse)
			{
				// Hovering during the countdown cancels it. With no timer, the fade may be
				// running, so it is stopped and opacity is restored.
				if (mFadeoutTimer != null)
					destroyTimer();
				else
					mFadeoutStoryboard.Stop();
			}
		}

		protected override void OnMouseLeave(MouseEventArgs e)
		{
			base.OnMouseLeave(e);

			if (IsPoppedIn && !mOverrideMouse)
				resetFadeOut();
		}

		private void resetFadeOut()
		{
			destroyTimer();
			// With the mouse over the control no timer is started, and OnMouseLeave starts one
			// later. resetInterval runs after assignment because it acts only on an existing
			// timer.
			if (!IsMouseOver)
			{
				mFadeoutTimer = new Timer();
				resetInterval();
				mFadeoutTimer.Elapsed += mFadeoutTimer_Elapsed;
				mFadeoutTimer.Start();
			}
		}

		private void destroyTimer()
		{
			if (mFadeoutTimer != null)
			{
				mFadeoutTimer.Elapsed -= mFadeoutTimer_Elapsed;
				mFadeoutTimer.Dispose();
				mFadeoutTimer = null;
			}
		}

		private void resetInterval()
		{
			if (mFadeoutTimer != null)
			{
				// A delay without a time span, such as Automatic or Forever, falls back to 1000
				// ms.
				if (FadeoutDelay.HasTimeSpan)
					mFadeoutTimer.Interval = FadeoutDelay.TimeSpan.TotalMilliseconds;
				else
					mFadeoutTimer.Interval = 1000;
			}
		}

		private void mFadeoutTimer_Elapsed(object sender, ElapsedEventArgs e)
		{
			Dispatcher.Invoke((Action<Timer>) handleTimerElapsed, (Timer) sender);
		}

		private void handleTimerElapsed(Timer timer)
		{
			// A tick can already be queued when its timer is destroyed or replaced, so only the
			// current timer may start the fade.
			if (timer == mFadeoutTimer)
			{
				destroyTimer();
				if (!IsMouseOver)
					mFadeoutStoryboard.Begin();
			}
		}

		protected virtual void OnFadeOutCompleted(EventArgs e)
		{
		    EventHandler fadeOutCompleted = FadeOutCompleted;
            if (fadeOutCompleted != null)
                fadeOutCompleted(this, e);
		}

		public event EventHandler FadeOutCompleted;


		private Timer mFadeoutTimer;
		private Storyboard mFadeoutStoryboard;
		private Storyboard mWatchedStoryboard;
		private FrameworkElement mWatchedStoryboardContext;
		private bool mOverrideMouse;
	}
}
