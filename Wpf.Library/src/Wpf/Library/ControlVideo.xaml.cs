/*
 * Plays a video from a relative path in a MediaElement, with a slider that follows and seeks the
 * playback position, plus images for play/pause and stop. While the video plays, a 500 ms Windows
 * Forms timer copies the media position into the slider. Moving the slider by hand seeks the
 * media, and ChangeSliderPosition detaches the slider handler so timer updates do not seek back.
 * _playing tells the play/pause toggle whether to pause or resume. When the video ends or is
 * stopped, ReproducirFin resets the controls and may play an outro; pressing play afterwards
 * reloads the main video.
 */
using BaseLibrary;
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Wpf.Library
{
  public partial class ControlVideo : UserControl, IPopupChild
  {
    private bool _playing = false;
    string _uriPath;
    System.Windows.Forms.Timer _timerVideo = new System.Windows.Forms.Timer();

    public ControlVideo(string uriPath)
    {
      InitializeComponent();
      Loaded += ControlVideo_Loaded;
      _uriPath = uriPath;
      // At 500 ms the slider advances about twice per second.
      _timerVideo.Interval = 500;
    }

    void _timerVideo_Tick(object sender, EventArgs e)
    {
      ChangeSliderPosition(medVideo.Position.TotalSeconds);
    }

    private void ChangeSliderPosition(double seconds)
    {
      // Without detaching, setting Value would fire sliderVideo_ValueChanged, which sets Position
      // and restarts the timer on every tick.
      sliderVideo.ValueChanged -= sliderVideo_ValueChanged;
      sliderVideo.Value = seconds;
      sliderVideo.ValueChanged += sliderVideo_ValueChanged;
    }

    private void ControlVideo_Loaded(object sender, RoutedEventArgs e)
    {
      // Only work areas wider than 1024 and taller than 600 get the 1302 by 658 video size;
      // smaller screens keep the size set in the markup.
      if (SystemParameters.WorkArea.Width > 1024 && SystemParameters.WorkArea.Height > 600)
      {
        Util.SetWidthHeight(medVideo, 1302, 658);
      }

      try { PlayVideo(); }
      catch (Exception ex)
      {
        Util.HandleException(ex);
      }

    }

    private void PlayVideo()
    {
      SetVideoSource();
      medVideo.Play();
      _timerVideo.Start();
      _playing = true;
    }

    private void SetVideoSource()
    {
      // The handlers are attached here rather than in the constructor because ReproducirFin
      // detaches them for the outro, and they must come back when the main video is reloaded.
      medVideo.MediaEnded += medVideo_MediaEnded;
      medVideo.MediaOpened += medVideo_MediaOpened;
      medVideo.Source = new Uri(_uriPath, UriKind.Relative);
      _timerVideo.Tick += _timerVideo_Tick;
    }

    private void medVideo_MediaOpened(object sender, RoutedEventArgs e)
    {
      // The slider stays disabled when the media reports no duration, since no Maximum can be set
      // for it.
      sliderVideo.IsEnabled = false;
      if (medVideo.NaturalDuration.HasTimeSpan)
      {
        sliderVideo.Maximum = medVideo.NaturalDuration.TimeSpan.TotalSeconds;
        sliderVideo.IsEnabled = true;
      }
    }

    private void medVideo_MediaEnded(object sender, RoutedEventArgs e)
    {
      ReproducirFin();
    }

    private void ReproducirFin()
    {
      lblPausa.Visibility = Visibility.Hidden;
      _playing = false;
      _timerVideo.Stop();
      ChangeSliderPosition(0);
      imgPlayPause.Source = Util.GetImage("play.png");

      // An optional fin.mp4 in the same folder plays as an outro, with the end and open handlers
      // removed so its end does not trigger this method again. The tick handler goes with them,
      // since pressing play after the outro reloads the main video through SetVideoSource, which
      // adds all three again; without an outro the main video stays loaded and keeps its handlers.
      string path = System.IO.Path.Combine(Path.GetDirectoryName(_uriPath), "fin.mp4");
      if (File.Exists(path))
      {
        medVideo.Source = new Uri(path, UriKind.Relative);
        medVideo.MediaEnded -= medVideo_MediaEnded;
        medVideo.MediaOpened -= medVideo_MediaOpened;
        _timerVideo.Tick -= _timerVideo_Tick;
        medVideo.Play();
      }
    }

    private void medVideo_MouseDown(object sender, MouseButtonEventArgs e)
    {
      PlayPause();
    }

    private void PlayPause()
    {
      try
      {
        if (medVideo.HasVideo)
        {
          if (medVideo.CanPause && _playing)
          {
            medVideo.Pause();
            lblPausa.Visibility = Visibility.Visible;
            _playing = false;
            imgPlayPause.Source = Util.GetImage("play.png");
            _timerVideo.Stop();
          }
          else
          {
            // A source path containing "fin" is treated as the outro, so resuming reloads the main
            // video and its handlers before playing.
            if (medVideo.Source.ToString().Contains("fin"))
            {
              SetVideoSource();
            }
            medVideo.Play();
            lblPausa.Visibility = Visibility.Hidden;
            _playing = true;
            imgPlayPause.Source = Util.GetImage("pausa.png");
            _timerVideo.Start();
          }
        }
      }
      catch { }
    }

    private void imgStop_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
      try
      {
        medVideo.Stop();
        ReproducirFin();
      }
      catch { }
    }

    private void imgPlayPause_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
      PlayPause();
    }

    private void sliderVideo_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
    {
      try
      {
        // The slider value is truncated to whole seconds, so 12.7 seeks to 0:00:12.
        medVideo.Position = new TimeSpan(0, 0, (int)sliderVideo.Value);
        _timerVideo.Start();
      }
      catch { }
    }

    private void sliderVideo_MouseDown(object sender, MouseButtonEventArgs e)
    {
      // Stopping the timer while the slider is pressed keeps ticks from overwriting the value
      // being dragged; the next ValueChanged starts the timer again.
      _timerVideo.Stop();
    }
  }
}
