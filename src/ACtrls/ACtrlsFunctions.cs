using System;
using System.Drawing;
using System.Drawing.Text;
using System.Windows.Forms;

namespace ACtrls
{
	public class ACtrlsFunctions
	{		
		/// <summary>
		/// Counts wrapped lines by adding words until the measured width exceeds width or a line
		/// break appears, then returns lines times the height of "A". The Graphics passed in is
		/// always disposed, so callers must hand over one they do not reuse. Returns 0 if measuring
		/// throws.
		/// </summary>
		public static int GetTextHeight(System.Drawing.Graphics g, string text, System.Drawing.Font font, int width)
		{
		bool charexists = true;
		int lineheight, maxheight = 0;
		string calcstr = "";
		// Get the height of one line (assuming at least one character can fit into one line!)
		lineheight = (int)g.MeasureString("A", font).Height;

		// Split the text into words
		// keep empty lines formatted
		text = text.Replace("\r\n", " \r\n ");
		string[] words = text.Split(' ');
			
		try
		{
			// Go through all words
			for(int i=0; i<words.Length; i++)
			{
				// Make a line from the text
				calcstr += words[i] + " ";

				// Is this a line break or is this string too long?
				if (words[i] == "\r\n" || g.MeasureString(calcstr.TrimEnd(), font).Width > width)
				{
					// modified decrement, we get one to many occasionally
					if (words[i] != "\r\n" && !charexists) i--;

					calcstr = string.Empty;
					charexists = true;
					maxheight += lineheight;


				}
				else
					charexists = false;
				}

				// Add height of last line
				maxheight += lineheight;
			
				// Return 
				return maxheight;
			}
			catch
			{
				return 0;
			}
			finally
			{
				g.Dispose();
			}
		}


 
		/// <summary>
		/// Shrinks the font one point at a time until the wrapped text fits lblSize.Height or the
		/// size reaches 4. With no form the font is returned unchanged.
		/// </summary>
		public static Font GetFontSize(Size lblSize, string lblText, Font font, Form frm)
		{
			Font size = font;
			// Make the textsize as big as possible
			if (frm != null)
			{
				float textsize = size.Size;
				// make sure it works the first time.
				int height = lblSize.Height*2;

                while (height > lblSize.Height && textsize > 4.0f)
                 { // 4.0f: workaround for size problems
					Font tried = size;
					size = new Font(size.Name, textsize, size.Style);
					if (tried != font) tried.Dispose();
					// Each pass creates a new Graphics, because GetTextHeight disposes it.
					height = GetTextHeight(frm.CreateGraphics(), lblText, size, lblSize.Width);

					if(height > lblSize.Height) 
						textsize -= 1.0f;
				}
			}
			return size;
		}
	}
}
