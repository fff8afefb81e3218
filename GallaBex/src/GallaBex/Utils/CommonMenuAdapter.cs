/*
 * Supplies one styled Button per GridItem for an AdapterView such as a grid. New buttons are
 * sized, styled and wired to the shared Click handler once, while recycled ones are reused as they
 * are. Every call resets the background, text and Tag from the item at that position.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Widget;
using Android.Views;
using Android.Graphics;
using Android.Graphics.Drawables;
using LanvoDex;
namespace GallaBex.Utils
{
    public class CommonMenuAdapter : BaseAdapter
    {
        Context mContext;
        List<GridItem> mGridItems;
        /// <summary>
        /// Added to the base of 65 before scaling, so a value of 15 gives ScaledHeight(80). It
        /// affects only buttons created after it is set.
        /// </summary>
        public int IncreaseButtonHeight = 0;

        public CommonMenuAdapter(Context c, List<GridItem> pGridItems)
        {
            mContext = c;
            mGridItems = pGridItems;
        }

        public override int Count
        {
            get
            {
                return mGridItems.Count;
            }
        }

        /// <summary>
        /// Items are not exposed through the adapter, so callers read the GridItem list they passed
        /// in.
        /// </summary>
        public override Java.Lang.Object GetItem(int position)
        {
            return null;
        }

        public override long GetItemId(int position)
        {
            return 0;
        }
        public event EventHandler Click;
        // create a new Button for each item referenced by the Adapter
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            Button btn;
            if (convertView == null) // if it's not recycled, initialize some attributes
            {
                btn = new Button(mContext);
                btn.SetPadding(10, 10, 10, 10);
                int buttonHeight = AppInfo.ScaledHeight(65 + IncreaseButtonHeight);
                float textSize = 30;
                btn.SetTextSize(Android.Util.ComplexUnitType.Dip, textSize);
                btn.LayoutParameters = new AbsListView.LayoutParams(ViewGroup.LayoutParams.MatchParent, buttonHeight);
                btn.SetTextColor(Color.White);
                btn.SetShadowLayer(3, 3, 2, Color.Black);
                // The handler is attached only when a button is first built, so subscribe before
                // the views are created.
                if (Click != null)
                    btn.Click += Click;
            }
            else
            {
                btn = (Button)convertView;
            }
            GradientColor gradient = GradientColor.AllGradients()[0];
            btn.SetBackgroundDrawable(GradientColor.NewGradient(gradient));
            GridItem gridItem = mGridItems[position];
            btn.Text = gridItem.Text;
            // The Tag lets the one shared Click handler tell which item's button raised the event.
            btn.Tag = gridItem.Tag;

            return btn;
        }


    }
}
