/*
 * Draws a ring of ten fading dots on a canvas and spins the whole canvas with a one-second
 * rotation that repeats forever. The rotation runs only while the control is visible, because
 * hiding it passes null to BeginAnimation, which removes the animation.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;

namespace Wpf.Library
{
    /// <summary>
    /// Indicador de espera: un anillo de puntos que gira mientras el control es visible.
    /// </summary>
    public class CircularProgressBar : UserControl
    {
        private const int Puntos = 10;
        private const double Radio = 20;

        public CircularProgressBar()
        {
            Canvas canvas = new Canvas { Width = Radio * 2 + 10, Height = Radio * 2 + 10 };
            for (int i = 0; i < Puntos; i++)
            {
                double angulo = 2 * Math.PI * i / Puntos;
                // Opacity falls by a tenth per dot, from 1.0 for dot 0 down to 0.1 for dot 9.
                Ellipse punto = new Ellipse { Width = 8, Height = 8, Fill = Brushes.SteelBlue, Opacity = 1.0 - (double)i / Puntos };
                // The 8 px dot's top-left corner is offset so that its centre lies on a circle of
                // radius 20 around (25, 25), the canvas centre; dot 0 gets left 21 and top 1,
                // which puts its centre at (25, 5).
                Canvas.SetLeft(punto, Radio + 1 + Radio * Math.Sin(angulo));
                Canvas.SetTop(punto, Radio + 1 - Radio * Math.Cos(angulo));
                canvas.Children.Add(punto);
            }
            RotateTransform giro = new RotateTransform(0, canvas.Width / 2, canvas.Height / 2);
            canvas.RenderTransform = giro;
            Content = canvas;
            Margin = new Thickness(10);

            DoubleAnimation animacion = new DoubleAnimation(0, 360, new Duration(TimeSpan.FromSeconds(1))) { RepeatBehavior = RepeatBehavior.Forever };
            IsVisibleChanged += (s, e) => giro.BeginAnimation(RotateTransform.AngleProperty, IsVisible ? animacion : null);
        }
    }
}
