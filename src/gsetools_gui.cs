/*
 * Turns raw LTE signal indexes into display forms and draws a progress bar with a caption.
 * SignalQuality and SignalPower each take an index through parse and store the matching dB
 * interval in min and max. A 0 to 100 score, a color and a grade are then derived from that
 * interval. An index past the valid range leaves both bounds NaN, which the views report as
 * unknown. customProgressBar builds a panel with an inner bar whose width follows value, with one
 * caption on the bar and a copy on the panel.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace velvitra
{
    /// <summary>
    /// Numbering starts at 1, so FILETYPE_MAX equals 5, one more than the last real type.
    /// </summary>
    public enum FILETYPE
    {
        FILETYPE_MCU_FIRMWARE = 1,
        FILETYPE_MCU_BOOTLOADER,
        FILETYPE_EXS62W_FIRMWARE,
        FILETYPE_EXS62W_BOOTLOADER,
        FILETYPE_MAX
    }

    public enum COM_FTYPE
    {
        FILETYPE_FIRMWARE = 1,
        FILETYPE_BOOTLOADER
    }

    //-------------------------------------------------------------------
    public class SignalQuality
    {
        public double min = Double.NaN;
        public double max = Double.NaN;
        uint RSRQ;

        /// <summary>
        /// Index 0 to 34 maps to a half-dB interval: RSRQ 20 gives min -10 and max -9.5 dB, and
        /// anything above 34 clears both to NaN.
        /// </summary>
        public void parse(uint RSRQ)
        {
            this.RSRQ = RSRQ;
            if (RSRQ > 34)
            {
                min = Double.NaN;
                max = Double.NaN;
                return;

            }
            min = ((20 - RSRQ * 0.5) * -1);
            max = ((19.5 - RSRQ * 0.5) * -1);
        }

        public String asInterval()
        {
            if (Double.IsNaN(min) || Double.IsNaN(max))
                return "Unknown";
            return String.Format("{0:0.0}dB to {1:0.0}dB", min, max);
        }

        /// <summary>
        /// Scales the stored index linearly onto 10 to 100: RSRQ 0 gives 10, 17 gives 55, and 34
        /// gives 100. Before any parse, min is NaN, so the result is 0.
        /// </summary>
        public int as_0to100()
        {
            if (Double.IsNaN(min) || Double.IsNaN(max))
                return 0;
            int value = 10 + (int)(RSRQ / 34.0 * 90.0);
            if (value > 100) value = 100;
            return value;
        }

        public Color asColor()
        {
            if (Double.IsNaN(min) || Double.IsNaN(max))
                return Color.Black;
            // Bands follow min: RSRQ 20 or more is green, 11 to 19 yellow, 1 to 10 orange, and 0
            // (min exactly -20) red. asGrade uses the same thresholds, so grade and color match.
            if (min >= -10)
                return Color.Green;
            if (min > -15)
                return Color.Yellow;
            if (min > -20)
                return Color.Orange;
            return Color.Red;
        }

        public String asGrade()
        {
            if (Double.IsNaN(min) || Double.IsNaN(max))
                return "Unknown";
            if (min >= -10)
                return "Excellent";
            if (min > -15)
                return "Good";
            if (min > -20)
                return "Fair to Poor";
            return "No signal";
        }
    }

    //-------------------------------------------------------------------
    public class SignalPower
    {
        public double min = Double.NaN;
        public double max = Double.NaN;
        uint RSRP;

        /// <summary>
        /// Index 0 to 97 maps to a 1 dB interval: RSRP 61 gives -80 to -79 dBm, and above 97 both
        /// bounds become NaN.
        /// </summary>
        public void parse(uint RSRP)
        {
            this.RSRP = RSRP;
            if (RSRP > 97)
            {
                min = Double.NaN;
                max = Double.NaN;
                return;
            }
            min = ((141 - RSRP) * -1);
            max = ((140 - RSRP) * -1);
        }

        public String asInterval()
        {
            if (Double.IsNaN(min) || Double.IsNaN(max))
                return "Unknown";
            return String.Format("{0:0.0}dBm to {1:0.0}dBm", min, max);
        }
        public int as_0to100()
        {
            if (Double.IsNaN(min) || Double.IsNaN(max))
                return 0;
            // RSRP 0 gives 10 and 97 gives 100; for example, 48 gives 10 + (int)44.5 = 54.
            int value = 10 + (int)(RSRP / 97.0 * 90.0);
            if (value > 100) value = 100;
            return value;
        }

        public Color asColor()
        {
            if (Double.IsNaN(min) || Double.IsNaN(max))
                return Color.Black;
            // RSRP 61 or more is green, 52 to 60 yellow, 42 to 51 orange, and 41 or below red.
            // asGrade uses the same cut points.
            if (min >= -80)
                return Color.Green;
            if (min > -90)
                return Color.Yellow;
            if (min > -100)
                return Color.Orange;
            return Color.Red;
        }

        public String asGrade()
        {
            if (Double.IsNaN(min) || Double.IsNaN(max))
                return "Unknown";
            if (min >= -80)
                return "Excellent";
            if (min > -90)
                return "Good";
            if (min > -100)
                return "Fair to Poor";
            return "No signal";
        }
    }

    //-------------------------------------------------------------------
    public class customProgressBar
    {
        private Panel panelBack;
        private Label textlabel1;
        private Label textlabel2;
        /// <summary>
        /// Filled part of the bar, whose width shows the progress; panelBack behind it shows the
        /// empty track.
        /// </summary>
        private PictureBox pictureBar;
        private int progressValue;
        private const int margin = 2;

        public customProgressBar(Point location, Size size)
        {
            panelBack = new Panel();
            panelBack.Size = size;
            panelBack.BackColor = SystemColors.ControlLight;
            panelBack.Location = location;

            pictureBar = new PictureBox();
            // Starts zero wide because progressValue is 0. It is 4 pixels shorter than the panel,
            // leaving the 2-pixel margin at top and bottom.
            pictureBar.Size = new Size(progressValue, panelBack.Size.Height - 4);
            pictureBar.Location = new Point(margin, margin);
            pictureBar.BackColor = SystemColors.ControlLight;
            
            panelBack.Controls.Add(pictureBar);

            // Centers a label about 13 pixels tall vertically, clamped at 0 for very short bars.
            int pos = pictureBar.Size.Height / 2 - 6;
            if (pos < 0) pos = 0;
            textlabel1 = new Label();
            // Parented to the bar, so this copy can only show inside the filled width.
            textlabel1.Parent = pictureBar;
            textlabel1.BackColor = Color.Transparent;
            textlabel1.AutoSize = true;
            textlabel1.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            textlabel1.Size = new Size(39, 13);
            textlabel1.Location = new Point(1, pos);
            textlabel1.Text = "";

            pictureBar.Controls.Add(textlabel1);

            pos = panelBack.Size.Height / 2 - 6;
            if (pos < 0) pos = 0;
            textlabel2 = new Label();
            textlabel2.Parent = panelBack;
            textlabel2.BackColor = Color.Transparent;
            textlabel2.AutoSize = true;
            textlabel2.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            textlabel2.Size = new Size(39, 13);
            // An X of 3 lines this copy up with textlabel1, which sits at 1 inside a bar placed at
            // 2. The two captions therefore overlap exactly.
            textlabel2.Location = new Point(margin+textlabel1.Location.X, pos);
            textlabel2.Text = "";
            panelBack.Controls.Add(textlabel2);
        }
        public Panel control
        {
            get { return panelBack; }
        }

        public Color color
        {
            get { return pictureBar.BackColor; }
            set { pictureBar.BackColor = value; }
        }

        public String text
        {
            get { return textlabel1.Text; }
            set
            {
                // Both labels get the same text, so the caption reads the same over the filled and
                // empty parts.
                textlabel1.Text = value;
                textlabel2.Text = value;
                textlabel1.BringToFront();
            }
        }

        public int value
        {
            get { return progressValue; }
            set
            {
                // Values outside 0 to 100 are ignored and the bar keeps its last width. Width is a
                // share of the inner width: a 204-pixel panel gives 2 pixels per percent, so 50
                // draws 100 pixels.
                if (value >= 0 && value <= 100)
                {
                    progressValue = value;
                    pictureBar.Size = new Size((int)(((panelBack.Size.Width - 4) / 100.0) * progressValue), pictureBar.Size.Height);
                    textlabel1.BringToFront();
                }
            }
        }
    }
}
