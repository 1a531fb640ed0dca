/*
 * Shows a borderless, half-transparent, topmost window centered on the primary screen, holding a
 * round three-sector menu that zooms and spins in when it opens. A 100 ms timer grows the scale
 * and turns the drawing on each tick until the spin completes, then stops itself. Mouse moves
 * track the sector under the pointer for highlighting. A primary-button press maps the point to a
 * sector and runs its action: close the menu, run a Rhino command, or toggle a shared flag on
 * csEventHandler.
 */
using Eto.Drawing;
using Eto.Forms;
using Rhino;
using System;
using System.Threading;
namespace RhinoPersonObject
{
    public class PopupMenu : Form
    {
        private System.Timers.Timer timer;
        private int sectorCount = 3;
        /// <summary>
        /// Index of the sector under the pointer, or -1 when the pointer is off the ring; that
        /// sector is painted light cyan.
        /// </summary>
        private int hoveredSector = -1;
        /// <summary>
        /// Index picked on mouse down, or -1 when the press missed; PerformActionForSector sets -2,
        /// which matches no sector, so no sector stays painted as clicked.
        /// </summary>
        private int clickedSector = -1;
        private PointF[] middlePoints;
        private float hoverRadius = 18;
        private float scale = 0.1f;
        /// <summary>
        /// Rotation in degrees, lowered by 18 on each tick while scale rises by 0.1. On the tenth
        /// tick rot reaches -180, is reset to 0 and the timer stops, and scale passes 1.0 and is
        /// clamped, so the menu ends at full size and unrotated.
        /// </summary>
        private float rot = 0.0f;
        private const float scaleIncrement = 0.1f;
        private const float rotationIncrement = 18;
        private int size = 194;
        
        private Drawable drawable;

        public PopupMenu()
        {
            // Registers the "Transpar2" style handler, which must exist before the Style
            // assignment below applies it.
            StyleSetter.SetStyles();

            WindowStyle = WindowStyle.None;
            Style = "Transpar2";

            ClientSize = new Size(size, size);
            Padding = 0;

            timer = new System.Timers.Timer
            {
                Interval = 100
            };

            timer.Start();
            timer.Elapsed += Timer_Elapsed;

            drawable = new Drawable { Size = new Size(size, size) };

            BackgroundColor = Colors.Transparent;

            drawable.Paint += CircleMenu;
            drawable.MouseMove += Drawable_MouseMove;
            drawable.MouseDown += Drawable_MouseDown;
            drawable.MouseUp += Drawable_MouseUp;

            var menu = new StackLayout
            {
                Orientation = Orientation.Horizontal,
                HorizontalContentAlignment = HorizontalAlignment.Center,
                VerticalContentAlignment = VerticalAlignment.Bottom,
                Items = { drawable }
            };

            Content = menu;

            var point = Screen.PrimaryScreen.WorkingArea.Center;
            point.X -= size/2;
            point.Y -= size/2;
            Location = new Point(point);
        }

        private void Drawable_MouseMove(object sender, MouseEventArgs e)
        {
            PointF mousePosition = e.Location;
            int lastSector = hoveredSector;
            // Repaint only when the old or new value is a real sector, so moving across empty
            // space causes no redraw.
            hoveredSector = GetSectorUnderMouse(mousePosition);
            if (hoveredSector != -1 || lastSector != -1)
            {
                drawable.Invalidate();
            }
        }

        private void Drawable_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Buttons == MouseButtons.Primary) // Sol tuş basıldığında
            {
                PointF clickPosition = e.Location;
                clickedSector = GetSectorUnderMouse(clickPosition);
                if (clickedSector != -1)
                {
                    PerformActionForSector(clickedSector);
                }
            }
        }

        private void PerformActionForSector(int sector)
        {
            if (sector == 0)
            {
                csEventHandler.popup = null;
                Close();
                // Tıklanan sektöre göre eylem gerçekleştir
               
            }
            else if (sector == 1)
            {
                RhinoApp.ExecuteCommand(RhinoDoc.ActiveDoc, "NDudeSit");

            }
            else if (sector == 2)
            {
                csEventHandler.xFlag = !csEventHandler.xFlag;

            }
            

            // Leaving -2 rather than -1 means both this repaint and the MouseUp check (-2 != -1)
            // redraw without a clicked highlight.
            clickedSector = -2; // Sektör durumunu temizle
            drawable.Invalidate();
        }



        /// <summary>
        /// Points closer than 5 or farther than 90 pixels (the disc radius) from the center (97,
        /// 97) give -1. Otherwise Atan2 gives degrees clockwise from +x, since screen y grows
        /// downward; the angle is shifted into 0..360 and divided by 120. Example: (97, 150) gives
        /// 90, sector 0; (40, 97) gives 180, sector 1; (97, 40) gives -90, shifted to 270, sector
        /// 2.
        /// </summary>
        private int GetSectorUnderMouse(PointF mousePosition)
        {
            PointF center = new PointF(size / 2, size / 2);

            // Mouse pozisyonu ile dairenin merkezi arasındaki vektör
            float dx = mousePosition.X - center.X;
            float dy = mousePosition.Y - center.Y;

            // Eğer vektörün uzunluğu dairenin yarıçapından büyükse, mouse sektör dışındadır
            double distance = Math.Sqrt(dx * dx + dy * dy);
            if (distance < 5 || distance > 90)
                return -1;

            // Mouse'un bulunduğu sektörü tespit et
            double angle = Math.Atan2(dy, dx) * (180 / Math.PI);
            angle = (angle + 360) % 360; // Negatif değerleri düzelt

            int sectorUnderMouse = (int)(angle / (360 / sectorCount));

            return sectorUnderMouse;
        }


        /// <summary>
        /// After an action clickedSector is -2, so releasing the button still repaints; a press
        /// that missed leaves -1 and nothing is redrawn.
        /// </summary>
        private void Drawable_MouseUp(object sender, MouseEventArgs e)
        {
            if (clickedSector != -1)
            {
                drawable.Invalidate();
            }
        }

        /// <summary>
        /// Elapsed fires off the UI thread, so the whole update runs inside Invoke, where the
        /// animation fields and Invalidate are safe to touch.
        /// </summary>
        private void Timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            Application.Instance.Invoke(() =>
            {
                scale += scaleIncrement;
                rot -= rotationIncrement;
                if (rot <= -180)
                {
                    rot = 0;
                    timer.Stop();
                    timer.Dispose();
                }
                if (scale > 1.0f)
                {
                    scale = 1.0f;
                }
                Invalidate();
            });
        }


        /// <summary>
        /// Translating to the center, scaling, rotating and translating back makes the zoom and
        /// spin pivot around (97, 97) rather than the top-left corner.
        /// </summary>
        private void CircleMenu(object sender, PaintEventArgs e)
        {
            var graphics = e.Graphics;
            // Daire desenini ortalanmış bir şekilde yapmak için merkezi koordinatlara göre ayarla
            float centerX = size /2;
            float centerY = size /2;

            graphics.TranslateTransform(centerX, centerY);
            graphics.ScaleTransform(scale);
            graphics.RotateTransform(rot);
            graphics.TranslateTransform(-centerX, -centerY);

            var outerRect = new RectangleF(10, 10, 180, 180);
            var innerRect = new RectangleF(
                outerRect.Left + outerRect.Width / 3,
                outerRect.Top + outerRect.Height / 3,
                outerRect.Width / 3,
                outerRect.Height / 3
            );

            // The grey disc goes down first, with fills, labels and lines on top; the lines are
            // drawn a second time so they stay visible over the sector fills.
            graphics.FillEllipse(Brushes.LightGrey, outerRect);

            DrawSectorLines(graphics);

            for (int i = 0; i < sectorCount; i++)
            {
                var brush = Brushes.Transparent;

                if (i == hoveredSector)
                    brush = Brushes.LightCyan;

                if (i == clickedSector)
                    brush = Brushes.LightGrey;

                DrawSector(graphics, brush, i);
            }

            DrawSectorText(graphics);

            DrawSectorLines(graphics);
        }

        private void DrawSectorLines(Graphics graphics)
        {
            var center = new PointF(size/2, size/2);
            float radius = 150;

            for (int i = 0; i < sectorCount; i++)
            {
                float angle = i * (360f / sectorCount);
                float angleRad = angle * (float)Math.PI / 180;

                var lineEnd = new PointF(
                    (float)(center.X + radius * Math.Cos(angleRad)),
                    (float)(center.Y + radius * Math.Sin(angleRad))
                );

                graphics.DrawLine(Pens.Black, center, lineEnd);

            }
        }

        /// <summary>
        /// Fills the slice of the disc's rectangle starting at sectorIndex * 120 degrees and
        /// spanning 120, the same spans the hit test uses.
        /// </summary>
        private void DrawSector(Graphics graphics, Brush brush, int sectorIndex)
        {
            float startAngle = sectorIndex * (360f / sectorCount);
            float sweepAngle = 360f / sectorCount;

            graphics.FillPie(brush, 10, 10, 180, 180, startAngle, sweepAngle);

        }

        /// <summary>
        /// Puts each label at its sector's middle angle, 50 pixels from center, shifted left 12 and
        /// up 10. Example for sector 0: angle 60 gives (97 + 25, 97 + 43.3), shifted to about (110,
        /// 130.3).
        /// </summary>
        private void DrawSectorText(Graphics graphics)
        {
            var center = new PointF(size/2, size/2);
            float radius = 50;
            string[] sectorTexts = new string[] { "Exit", "Sit/Up", "Change\nAx" };

            for (int i = 0; i < sectorCount; i++)
            {
                float angle = i * (360f / sectorCount) + (360f / (sectorCount * 2));
                float angleRad = angle * (float)Math.PI / 180;

                var textPosition = new PointF(
                    (float)(center.X + radius * Math.Cos(angleRad)) - 12,
                    (float)(center.Y + radius * Math.Sin(angleRad) ) - 10
                );

                graphics.DrawText(Fonts.Sans(10, FontStyle.Bold), Colors.Black, textPosition,
                    sectorTexts[i] );
            }

        }

    }
}
