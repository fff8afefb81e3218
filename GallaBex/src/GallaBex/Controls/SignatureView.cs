/*
 * Captures a finger-drawn signature: touches build a smoothed path for the current stroke, and on
 * release that path is painted into an offscreen bitmap of finished strokes. That bitmap exists
 * only after OnSizeChanged has run, so clearing or a touch release needs the view to have been
 * laid out first.
 */
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using System;

namespace GallaBex.Controls
{
    public class SignatureView : View
    {
        /// <summary>
        /// Also used in touch_up, so changing it affects the stored strokes too.
        /// </summary>
        public Paint mPaint;

        public int backgroundColor1;

        private Bitmap mBitmap;
        private Canvas mCanvas;
        private Path mPath;
        private Paint mBitmapPaint;
        private float mX, mY;

        public bool Signed;

        public SignatureView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            _SetVars();
        }

        void _SetVars()
        {
            mPaint = new Paint();
            mPaint.AntiAlias = true;
            mPaint.Dither = true;
            mPaint.Color = Color.Blue;
            mPaint.SetStyle(Paint.Style.Stroke);
            mPaint.StrokeJoin = Paint.Join.Round;
            mPaint.StrokeCap = Paint.Cap.Round;
            mPaint.StrokeWidth = 6;
            mPath = new Path();
            mBitmapPaint = new Paint(PaintFlags.Dither);
        }

        public void ClearCanvas()
        {
            mBitmap.EraseColor(backgroundColor1);
            // Signed goes back to false, so callers see an empty signature until the next move.
            Signed = false;
            Invalidate();
        }

        public Android.Graphics.Bitmap getBitmap()
        {
            return this.mBitmap;
        }


        protected override void OnSizeChanged(int w, int h, int oldw, int oldh)
        {
            base.OnSizeChanged(w, h, oldw, oldh);
            // Each size change replaces the bitmap with a new, empty one of the new size, so
            // strokes drawn before are not carried over.
            mBitmap = Bitmap.CreateBitmap(w, h, Bitmap.Config.Argb8888);
            mCanvas = new Canvas(mBitmap);
        }

        protected override void OnDraw(Canvas canvas)
        {
            canvas.DrawColor(new Color(255, 255, 255, 255));
            canvas.DrawBitmap(mBitmap, 0, 0, mBitmapPaint);
            canvas.DrawPath(mPath, mPaint);
        }

        private void touch_start(float x, float y)
        {
            mPath.Reset();
            mPath.MoveTo(x, y);
            mX = x;
            mY = y;
        }

        private const float TOUCH_TOLERANCE = 4;

        private void touch_move(float x, float y)
        {
            float dx = Math.Abs(x - mX);
            float dy = Math.Abs(y - mY);

            // Moves under 4 pixels on both axes are skipped. Starting from mX=10, a move to x=20
            // adds a curve with its control point at 10 and its end at the midpoint 15, and 20
            // becomes the new anchor.
            if ((dx >= TOUCH_TOLERANCE) || (dy >= TOUCH_TOLERANCE))
            {
                mPath.QuadTo(mX, mY, (x + mX) / 2, (y + mY) / 2);
                mX = x;
                mY = y;
            }
            // Set on every move, even one below the tolerance.
            this.Signed = true;
        }

        private void touch_up()
        {
            // The curve stops at a midpoint, so this extends it to the last accepted point.
            mPath.LineTo(mX, mY);
            // commit the path to our offscreen
            mCanvas.DrawPath(mPath, mPaint);
            // kill this so we don't double draw
            mPath.Reset();
        }

        public override bool OnTouchEvent(MotionEvent e)
        {
            float x = e.GetX();
            float y = e.GetY();

            switch (e.Action)
            {
                case MotionEventActions.Down:
                    touch_start(x, y);
                    Invalidate();
                    break;
                case MotionEventActions.Move:
                    touch_move(x, y);
                    Invalidate();
                    break;
                case MotionEventActions.Up:
                    touch_up();
                    Invalidate();
                    break;
            }
            // Returning true for Down keeps Move and Up events coming to this view. Other actions,
            // such as cancel, are ignored.
            return true;
        }
    }
}
