/*
 * Shows a strip of flat buttons, one per entry of Characters, laid out in a row or a column, and
 * tracks which character is selected. Setting Characters, Direction or Spacing, or setting ToolTip
 * while there are no buttons, rebuilds the buttons in RecalcUI. RecalcUI then calls UpdateImages,
 * which draws each button's round image into a per-button cache. A selection change redraws only
 * the images whose selected state changed, while font, system color and editor setting changes
 * discard the whole cache through RefreshImages. A button click sets SelectedCharacter and raises
 * CharacterClick.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using MELMEREN.Windows.Forms;
using MELMEREN.XUtility;

using MELMEREN.Baltie4.IconCode;
using MELMEREN.Baltie4.Editor.Glyphs.Data;

namespace MELMEREN.Baltie4.Editor
{
	/// <summary>
	/// The CharacterSelectionControl represents a control that is used to browse throught Baltie characters.
	/// </summary>
	public class CharacterSelectionControl : MELMEREN.Windows.Forms.UserControl
	{
		/// <summary>
		/// Button width and the step between buttons in a row; verSpacing is the button height and
		/// the step in a column, so with these steps neighbouring buttons touch with no gap.
		/// </summary>
		private const int horSpacing = 30;
		private const int verSpacing = 28;

		private System.ComponentModel.Container components;
		private bool autoClick = false;

		private AbstractCharacter selectedCharacter = null;
		private AbstractCharacter[] characters = null;
		/// <summary>
		/// Read only while drawing; changing it does not redraw bitmaps that are already cached.
		/// </summary>
		private bool showNullCharacterAsRainbow = false;

		/// <summary>
		/// Step between button origins along the layout axis; the Direction setter resets it to 30
		/// or 28.
		/// </summary>
		private int spacing = horSpacing;
		/// <summary>
		/// Shared by all instances; centres the index text drawn on character images.
		/// </summary>
		private static StringFormat stringFormat;
		private Direction direction;

		/// <summary>
		/// Parallel to characters and bitmapSources: entry i of each array belongs to the same
		/// button. Both arrays are null when there are no characters.
		/// </summary>
		private FlatButtonBase[] buttons;
		private BitmapSource[] bitmapSources;
		/// <summary>
		/// Cached image of one button together with the selection state it was drawn for, so
		/// UpdateImages can tell when it is stale. Being a struct, it is copied out of the array,
		/// changed and then written back.
		/// </summary>
		private struct BitmapSource 
		{
			public Bitmap Bitmap;
			public bool IsSelected;
		}

		static CharacterSelectionControl()
		{
			stringFormat = new StringFormat();
			stringFormat.LineAlignment = StringAlignment.Center;
			stringFormat.Alignment = StringAlignment.Center;
		}		

		public CharacterSelectionControl()
		{
			InitializeComponent();

			// The handler is removed again in Dispose; while it is attached, the shared settings
			// object keeps a reference to this control.
			PersistantBaltieEditorControlSettings.DefaultPersistantSettings.Changed += new EventHandler(DefaultPersistantSettings_Changed);
		}

		private bool autoResize = true;
		/// <summary>
		/// Gets or sets if this control should automatically set its size to the ideal size.
		/// </summary>
		[DefaultValue(true), Category("Behavior")]
		public bool AutoResize 
		{
			get 
			{
				return this.autoResize;
			}
			set 
			{
				// Read only in RecalcUI; toggling it does not resize the control until the buttons
				// are next rebuilt.
				if (value != this.autoResize)
				{
					this.autoResize = value;                    
				}
			}
		}

		/// <summary>
		/// Copied into each button when RecalcUI creates it, so a change reaches existing buttons
		/// only after the next rebuild.
		/// </summary>
		[Category("Appearance"), DefaultValue(false)]
		public bool AutoClick 
		{
			get 
			{
				return this.autoClick;
			}
			set 
			{                
				if (value != this.autoClick) 
				{
					this.autoClick = value;
				}
				
			}
		}     

		/// <summary>
		/// Copied into each new button, like AutoClick; the setter rejects negative values.
		/// </summary>
		private int autoClickAutomaticDelay = 750;
		[DefaultValue(750), Category("Appearance")]
		public int AutoClickAutomaticDelay 
		{
			get 
			{
				return  this.autoClickAutomaticDelay;
			}
			set 
			{
				if (value < 0)
					throw new ArgumentOutOfRangeException("value",value,string.Empty);
				this.autoClickAutomaticDelay = value;
			}
		}

		[Browsable(false),DefaultValue(null)]
		public AbstractCharacter SelectedCharacter 
		{
			get 
			{
				return this.selectedCharacter;
			}
			set 
			{
				// Only a different reference triggers a redraw, and UpdateImages then regenerates
				// just the images whose selected state flipped.
				if (this.selectedCharacter != value)
				{
					this.selectedCharacter = value;
					UpdateImages();
				}									
			}
		}

		[Browsable(false),DefaultValue(null)]
		public AbstractCharacter[] Characters
		{
			get 
			{
				return this.characters;
			}
			set 
			{
				// Assigning a new array always rebuilds every button, even when its contents equal
				// the old array; changing elements of the same array in place does not rebuild.
				if (this.characters != value)
				{
					this.characters = value;
					RecalcUI();
				}
			}
		}

		[DefaultValue(false)]
		public bool ShowNullCharacterAsRainbow
		{
			get 
			{
				return this.showNullCharacterAsRainbow;
			}
			set 
			{
				this.showNullCharacterAsRainbow = value;
			}
		}

		private string toolTip = string.Empty;

		[DefaultValue("")]
		[Category("Appearance")]
		public string ToolTip 
		{
			get 
			{
				return this.toolTip;
			}
			set 
			{
				if (this.toolTip != value) 
				{
					this.toolTip = value;
					// With buttons present, the tooltips are rewritten in place as this text
					// followed by the quoted readable name of each character; a null entry shows
					// the name of the all-characters placeholder.
					if (buttons != null)
					{
						int i = 0;
						foreach (FlatButtonBase button in buttons) 
						{
							button.ToolTip = value + " '" + GetCharacter(i).ReadableNameValue + "'";
							i++;
						}
					}
					else 
					{
						RecalcUI();
					}
				}
			}
		}

		[DefaultValue(Direction.Horizontal)]
		[Category("Appearance")]
		public Direction Direction 
		{
			get 
			{
				return this.direction;
			}
			set 
			{
				if (this.direction != value)
				{
					this.direction = value;
					// Resets the spacing so buttons touch along the new axis, which drops any
					// custom Spacing.
					switch (value) 
					{
						case Direction.Vertical:
							this.spacing = verSpacing;
							break;
						case Direction.Horizontal:
							this.spacing = horSpacing;
							break;
					}
					RecalcUI();
				}
			}
		}

		/// <summary>
		/// Rebuilds the buttons from scratch. With no characters, it clears the child controls and
		/// unhooks the handlers of the old buttons. Otherwise every button gets the size 30×28
		/// whatever the spacing, and sits at i × spacing along the layout axis. For example, three
		/// characters in a row sit at x = 0, 30 and 60, and AutoResize then sizes the control 90 ×
		/// 28, the right and bottom edges of the last button.
		/// </summary>
		private void RecalcUI() 
		{
            if (characters == null || characters.Length == 0)
            {
                this.Controls.Clear();
                bitmapSources = null;
                if (this.buttons != null)
                {
                    for (int i = 0; i < buttons.Length; i++)
                    {
                        FlatButton button = (FlatButton)buttons[i];
                        button.KeyDown -= new KeyEventHandler(ButtonKeyDown);
                        button.Click -= new EventHandler(SelectCharacter_Click);
                        button.MouseLeave -= new EventHandler(bt_MouseLeave);
                    }
                    this.buttons = null;
                }
            }
            else
            {
                this.Controls.Clear();
                this.buttons = new FlatButtonBase[characters.Length];
                this.bitmapSources = new BitmapSource[characters.Length];
                for (int i = 0; i < buttons.Length; i++)
                {
                    FlatButton button = new FlatButton();
                    button.KeyDown += new KeyEventHandler(ButtonKeyDown);
                    button.Click += new EventHandler(SelectCharacter_Click);
                    button.MouseLeave += new EventHandler(bt_MouseLeave);
                    button.AutoClick = this.AutoClick;
                    button.AutoClickAutomaticDelay = AutoClickAutomaticDelay;
                    button.ToolTip = this.toolTip + " '" + GetCharacter(i).ReadableNameValue + "'";
                    // Setting Parent adds the button to this control's Controls collection.
                    button.Parent = this;
                    if (this.direction == Direction.Vertical)
                    {
                        button.Location = new Point(0, i * this.spacing);
                    }
                    else
                    {
                        button.Location = new Point(i * this.spacing, 0);
                    }
                    button.Size = new Size(horSpacing, verSpacing);
                    buttons[i] = button;
                }
                UpdateImages();
                if (this.autoResize)
                {
                    this.Size = new Size(
                        this.buttons[this.buttons.Length - 1].Right,
                        this.buttons[this.buttons.Length - 1].Bottom);
                }
            }
		}

        /// <summary>
        /// Placeholder whose name appears in tooltips for null entries.
        /// </summary>
        AbstractCharacter allBalties = new CharactersForm.AllCharactersCharacter();        

        /// <summary>
        /// Used only for tooltip text; drawing and selection use the raw array entries, nulls
        /// included.
        /// </summary>
        private AbstractCharacter GetCharacter(int i)
        {
            if (characters[i] == null)
                return allBalties;

            return characters[i];
        }

        
        [DefaultValue(30), Category("Appearance")]
		public int Spacing 
		{
			get 
			{
				return this.spacing;
			}
			set 
			{				
				if (this.spacing != value)
				{
					this.spacing = value;
					RecalcUI();
				}
			}
		}

		/// <summary>
		/// System color and font changes both discard the image cache; the font is used for the
		/// index digits drawn on character images.
		/// </summary>
		protected override void OnSystemColorsChanged(EventArgs e)
		{
			base.OnSystemColorsChanged (e);
			RefreshImages();
		}

		protected override void OnFontChanged(EventArgs e)
		{
			base.OnFontChanged (e);
			RefreshImages();
		}

		/// <summary>
		/// Disposes and clears every cached bitmap, so the following UpdateImages redraws all
		/// buttons and not only those whose selection changed.
		/// </summary>
		private void RefreshImages() 
		{
			if (buttons != null) 
			{
				for (int i = 0; i < buttons.Length; i++)
				{
					BitmapSource bs = bitmapSources[i];
					if (bs.Bitmap != null) 					
					{
						bs.Bitmap.Dispose();
					}
					bs.Bitmap = null;
					bitmapSources[i] = bs;
				}
			}
			UpdateImages();
		}

		/// <summary>
		/// Redraws an image when none is cached or when its selected state differs from the one it
		/// was drawn for, then assigns the cached bitmap to the button. Selection is compared with
		/// ==, so a null SelectedCharacter counts as selected for null entries.
		/// </summary>
		private void UpdateImages()
		{
			if (this.characters != null && this.buttons != null)
			{
				for (int i = 0; i < buttons.Length; i++)
				{
					BitmapSource bitmapSource = bitmapSources[i];
					bool isSelected = this.selectedCharacter == this.characters[i];
					if (bitmapSource.Bitmap == null || isSelected != bitmapSource.IsSelected)
					{
						if (bitmapSource.Bitmap != null)
							bitmapSource.Bitmap.Dispose();
						// A 20×20 canvas for an 18×18 circle, leaving room for the outline.
						Bitmap bitmap = new Bitmap(20,20,System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
						using (Graphics graphics = Graphics.FromImage(bitmap))
						{
							graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
							// A null entry is drawn as a circle filled with horizontal stripes 2
							// pixels tall, one per entry of AbstractCharacter.Colors, from the top
							// down; stripes after the ninth fall outside the 18-pixel texture.
							// With ShowNullCharacterAsRainbow each stripe takes its own color;
							// otherwise every stripe takes the color at this button's index,
							// giving a plain circle.
							if (this.characters[i] == null)
							{
								int count = AbstractCharacter.Colors.Length;
								int ypos = 0;
								int height = 2;
								using (Bitmap texture = new Bitmap(18,18))
								{
									using (Graphics g = Graphics.FromImage(texture))
									{
										for (int j = 0; j < count; j++)
										{
											using (Brush brush = new SolidBrush(this.showNullCharacterAsRainbow ? AbstractCharacter.Colors[j][0] : AbstractCharacter.Colors[i][0]))
											{
												g.FillRectangle(brush,0,ypos,18,height);
											}
											ypos += height;
										}
									}
		
									using (Brush brush = new TextureBrush(texture))
									{
										graphics.FillEllipse(brush,0,0,18,18);
									}
								}
							}
							else
							{
								// Diagonal gradient from a very light tint of the body color to
								// the body color itself.
								using (Brush bodyBrush = new System.Drawing.Drawing2D.LinearGradientBrush(
										   new Rectangle(0,0,18,18),
										   ControlPaint.LightLight(this.characters[i].ColorBody),
										   this.characters[i].ColorBody,
										   System.Drawing.Drawing2D.LinearGradientMode.ForwardDiagonal
										 )
									  )
								{
									graphics.FillEllipse(bodyBrush,0,0,18,18);
								}                            

                                // The index is drawn when the character asks for it or when the
                                // shared editor setting turns indices on for every character; it
                                // is formatted with the invariant culture.
                                if (this.characters[i].RenderIndex || PersistantBaltieEditorControlSettings.DefaultPersistantSettings.AlwaysShowCharacterIndicies)
                                {
                                    graphics.DrawString(
                                        this.characters[i].Index.ToString(System.Globalization.CultureInfo.InvariantCulture),
                                        this.Font,
                                        Brushes.Black,
                                        new Rectangle(1, 1, 18, 18),
                                        stringFormat);
                                }
							}
							// A selected image gets a 3-pixel outline drawn inside the circle; any
							// other image gets a thin outline on the circle's edge.
							if (isSelected) 
							{
								using (Pen pen = new Pen(Color.Black,3))
								{
									graphics.DrawEllipse(pen,1,1,16,16);
								}
							}
							else
							{
								graphics.DrawEllipse(Pens.Black,0,0,18,18);
							}
						}		
						bitmapSource.IsSelected = isSelected;
						bitmapSource.Bitmap = bitmap;
					}
					// Writing the struct back keeps the new bitmap and state in the array.
					buttons[i].Image = bitmapSource.Bitmap;
					bitmapSources[i] = bitmapSource;
				}
			}
		}

		/// <summary>
		/// Clearing Characters runs the empty branch of RecalcUI, which removes the child buttons
		/// and their handlers.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
				this.SelectedCharacter = null;
				this.Characters = null;

				PersistantBaltieEditorControlSettings.DefaultPersistantSettings.Changed -= new EventHandler(DefaultPersistantSettings_Changed);
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{			
			// 
			// CharacterSelectionControl
			// 			
			this.Name = "CharacterSelectionControl";
			this.Size = new System.Drawing.Size(520, 128);
		}

		/// <summary>
		/// Raised after a button click has updated SelectedCharacter.
		/// </summary>
		public event EventHandler CharacterClick;

		/// <summary>
		/// Finds the clicked button by reference to get the index of its character.
		/// </summary>
		private void SelectCharacter_Click(object sender, EventArgs e)
		{
			for (int i = 0; i < this.buttons.Length; i++)
				if (this.buttons[i] == sender) 
				{
					this.SelectedCharacter = this.characters[i];
					if (CharacterClick != null)
						CharacterClick(this,EventArgs.Empty);
				}
		}
        
		/// <summary>
		/// Forwards the button's mouse leave as this control's own, so handlers attached to the
		/// control also see it.
		/// </summary>
		private void bt_MouseLeave(object sender, EventArgs e)
		{
			OnMouseLeave (e);			
		}

		/// <summary>
		/// Forwards key presses on a button as this control's KeyDown.
		/// </summary>
		private void ButtonKeyDown(object sender, KeyEventArgs e) 
		{
			OnKeyDown (e);
		}
        
		/// <summary>
		/// Editor settings, such as always showing character indices, change what is drawn, so
		/// every image is redrawn.
		/// </summary>
		private void DefaultPersistantSettings_Changed(object sender, EventArgs e)
		{
			this.RefreshImages();
		}

        
	}
}
