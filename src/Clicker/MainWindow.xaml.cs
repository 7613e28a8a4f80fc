/*
 * Keeps a point total and a per-click gain, adds the gain on each picture click, and lets four
 * buttons trade a fixed price for a larger gain. Each event handler passes the fields by reference
 * to a worker method, which changes them in place and then calls Update to refresh both labels.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Clicker
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {

        /// <summary>
        /// Static, so every MainWindow instance shares one per-click gain, while point belongs to
        /// each window.
        /// </summary>
        private static int click = 1;
        /// <summary>
        /// Starting balance; at 1 per click, 412 clicks reach the cheapest price of 512.
        /// </summary>
        private long point = 100;
        /// <summary>
        /// Prices are doubles compared with point directly and rounded to whole points when
        /// subtracted.
        /// </summary>
        private double priceB1 = 512;
        private double priceB2 = 1024;
        private double priceB3 = 2048;
        private double priceB4 = 4096;
        public MainWindow()
        {
            InitializeComponent();
            // Buttons show only their price, set once here since prices never change.
            b1.Content = priceB1.ToString();
            b2.Content = priceB2.ToString();
            b3.Content = priceB3.ToString();
            b4.Content = priceB4.ToString();
            Update(ref point, ref click);

        }
        public void Update(ref long point, ref int click)
        {
            //UI update
            points.Content ="Points: " + point.ToString();
            pps.Content = "Points for click: " + click.ToString();
        }

        public void Image_MouseDown(object sender, MouseButtonEventArgs e)
        {
            MouseDown_Update(ref point, ref click);
        }
        /// <summary>
        /// Because the handler passes the fields by reference, the addition changes the window's
        /// own total.
        /// </summary>
        public long MouseDown_Update(ref long point, ref int click)
        {
            //logic
            point += click;

            Update(ref point, ref click);
            return point;
        }
        public void Upgrade3(object sender, RoutedEventArgs e)
        {
            B1_Upgrade3(ref point, ref click);
        }
        public long B1_Upgrade3(ref long point, ref int click)
        {
            // A purchase needs the full price; e.g. 600 points leaves 88 and raises the gain from
            // 1 to 4. Otherwise nothing changes and 0 is returned.
            if (point >= priceB1)
            {
                //logic

                point -= Convert.ToInt64(Math.Round(priceB1));
                click += 3;
         
                Update(ref point, ref click);
                return point + click;
            }
            else
                return 0;

        }
        public void Upgrade9(object sender, RoutedEventArgs e)
        {
            B2_Upgrade9(ref point, ref click);
        }
        public long B2_Upgrade9(ref long point, ref int click)
        {
            if (point >= priceB2)
            {
                //logic

                point -= Convert.ToInt64(Math.Round(priceB2));
                click += 9;
               
                Update(ref point, ref click);
                return point + click;
            }
            else
                return 0;
        }
        public void Upgrade27(object sender, RoutedEventArgs e)
        {
            B3_Upgrade27(ref point, ref click);
        }
        public long B3_Upgrade27(ref long point, ref int click)
        {
            if (point >= priceB3)
            {
                //logic

                point -= Convert.ToInt64(Math.Round(priceB3));
                click += 27;
                
                Update(ref point, ref click);
                return point + click;
            }
            else
                return 0;
        }
        public void Upgrade100(object sender, RoutedEventArgs e)
        {
            B4_Upgrade100(ref point, ref click);
        }
        public long B4_Upgrade100(ref long point, ref int click)
        {
            // Same rule at 4096 points for 100 more per click.
            if (point >= priceB4)
            {
                //logic

                point -= Convert.ToInt64(Math.Round(priceB4));
                click += 100;
                Update(ref point, ref click);
                return point + click;
            }
            else
                return 0;
        }

    }
}
