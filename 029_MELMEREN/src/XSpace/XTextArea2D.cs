using System;
using System.Collections.Generic;
using System.Text;
using System.ComponentModel;
using System.Drawing;

using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

using MELMEREN.XSpace;
using MELMEREN.XUtility;

using Font = Microsoft.DirectX.Direct3D.Font;

namespace MELMEREN.XSpace
{
	/// <summary>
	/// Класс, представляющий текстовый 2D-редактор.
	/// </summary>
	/// <remarks>При добавлении текста к 2D-редактору, ссылка
	/// на строку не сохраняется. Каким бы ни был сложным строковый объект, добавленный к
	/// текстовой области, он должен быть преобразован в String посредством метода <paramref
	/// name="ToString()" /> перед отображением внутри текстовой области. Таким образом, чтобы
	/// обновить строку, которая была отображена внутри текстовой области, использовать методы
	/// <paramref name="AddText()" /> нужно еще раз.</remarks>
	public class XTextArea2D : XSprite
	{
		/// <summary>
		/// Возвращает шрифт по умолчанию (если <paramref name="DefaultFont" /> не определён), который используется 
		/// для добавления текста внутри текстовой области.
		/// </summary>
		public static readonly System.Drawing.Font DefaultFontFromB3 = XFontUtility.CreateFont("Tahoma", 9.75f, FontStyle.Bold, GraphicsUnit.Point, 0xEE);

		/// <summary>
		/// Возвращает стартовую позицию для добавления текста. Значение по умолчанию — «0;0».
		/// </summary>
		public static readonly Point DefaultTextPosition = Point.Empty;

		internal System.Drawing.Font defaultFont = null;
		Font defaultFontDX = null;

		internal Color defaultColor = Color.White;
		internal Color defaultBackColor = Color.Transparent;

		/// <summary>
		/// Текущая позиция текстовой области, где будет добавляться следующий текст.
		/// </summary>
		internal Point textPos;

		/// <summary>
		/// Вспомогательная переменная, используемая для вычисления позиции следующей строки при добавлении текста 
		/// внутрь текстовой области 2D-редактора.
		/// </summary>
		/// <remarks>Мы должны вычислять размер строк, которые добавляются от одного метода
		/// <paramref name="AddText()" /> к следующему, который отличается от добавления ввода
		/// от клавиатуры. Для этого и необходимо хранить эту переменную.</remarks>
		internal int maxLineHeight = 0;

		/// <summary>
		/// Ссылка на родительскую панель.
		/// </summary>
		XViewportInputPanel panel;

		/// <summary>
		/// Размер текстовой области.
		/// </summary>
		Size textAreaSize;

		Size defaultSize = Size.Empty;

		bool resizeTextsOnSizeChanged = false;

		/// <summary>
		/// Инициализирует новый экземпляр класса
		/// <paramref name="XTextArea2D" />.
		/// </summary>
		/// <param name="panel">Родительская панель.</param>
		public XTextArea2D(XViewportInputPanel panel)
		{
			// The defaults are set through the properties, which take SyncRoot.
			this.DefaultColor = Color.White;
			this.DefaultBackColor = Color.Transparent;

			this.panel = panel;

			maxLineHeight = 0;
		}

		/// <summary>
		/// Добавляет текст в текущую текстовую область.
		/// </summary>
		/// <param name="text">Текст для добавления.</param>
		/// <param name="font">Шрифт для экранизированного текста.</param>
		/// <param name="oldFont">Классический GDI+ шрифт, определяющий характеристики для текста.
		/// Большая часть информации берется от <paramref name="font" />.</param>
		/// <param name="color">Цвет экранизированного текста.</param>
		/// <param name="clip">Размер поверхности для экранизаци.</param>
		/// <param name="format">Описывает методы форматирования, которые использует Direct3D
		/// при добавлении текста. Для подробностей обратитесь к <paramref
		/// name="Microsoft.DirectX.Direct3D.DrawTextFormat" />.</param>
		/// <returns>Возвращает объект, представляющий экранизированний текст.</returns>
		private XText2D AddText([DefaultValue("")] object text, Font font, System.Drawing.Font oldFont, Color color, Rectangle clip, DrawTextFormat format)
		{
			// The private overloads that take no background colour use DefaultBackColor.
			return AddText(text, font, oldFont, color, DefaultBackColor, clip, format);
		}

		/// <summary>
		/// Добавляет текст в текущую текстовую область.
		/// </summary>
		/// <param name="text">Текст для добавления.</param>
		/// <param name="font">Шрифт для экранизированного текста.</param>
		/// <param name="oldFont">Классический GDI+ шрифт, определяющий характеристики для текста.
		/// Большая часть информации берется от <paramref name="font" />.</param>
		/// <param name="color">Цвет экранизированного текста.</param>
		/// <param name="clip">Размер поверхности для экранизаци.</param>
		/// <param name="relativePosition">Значение <b>true</b> указывает, что позиция текста будет
		/// пересчитаться, когда размер текстовой области изменится; иначе — <b>false</b>.</param>
		/// <param name="format">Описывает методы форматирования, которые использует Direct3D
		/// при добавлении текста. Для подробностей обратитесь к <paramref
		/// name="Microsoft.DirectX.Direct3D.DrawTextFormat" />.</param>
		/// <returns>Возвращает объект, представляющий экранизированний текст.</returns>
		private XText2D AddText([DefaultValue("")] object text, Font font, System.Drawing.Font oldFont, Color color, RectangleF clip, bool relativePosition, DrawTextFormat format)
		{
			return AddText(text, font, oldFont, color, DefaultBackColor, clip, relativePosition, format);
		}

		/// <summary>
		/// Добавляет текст в текущую текстовую область.
		/// </summary>
		/// <param name="text">Текст для добавления.</param>
		/// <param name="font">Шрифт для экранизированного текста.</param>
		/// <param name="oldFont">Классический GDI+ шрифт, определяющий характеристики для текста. Большая часть
		/// информации берется от <paramref name="font" />.</param>
		/// <param name="color">Цвет экранизированного текста.</param>
		/// <param name="backColor">Цвет рамки для экранизированного текста.</param>
		/// <param name="clip">Размер поверхности для экранизаци.</param>
		/// <param name="format">Описывает методы форматирования, которые использует Direct3D при добавлении текста. Для
		/// подробностей обратитесь к <paramref name="Microsoft.DirectX.Direct3D.DrawTextFormat" />.</param>
		/// <returns>Возвращает объект, представляющий экранизированний текст.</returns>
		private XText2D AddText([DefaultValue("")] object text, Font font, System.Drawing.Font oldFont, Color color, Color backColor, Rectangle clip, DrawTextFormat format)
		{
			lock (SyncRoot)
			{
				// The text is turned into a string once; later changes to the caller's object are
				// not seen, which is why the class remarks say to add text again to update it.
				string textString = text.ToString();

				// теперь мы убираем все символы, которые не должны отображаться, такие как — возвращение карточки:
				System.Text.StringBuilder updatedTextString = new System.Text.StringBuilder(textString.Length);
				for (int i = 0; i < textString.Length; i++)
				{
					// Control characters such as carriage return are dropped here, but line feeds
					// stay, so multi-line text keeps its lines. This applies only to the Rectangle
					// overload; the RectangleF overload passes the text unchanged.
					if (!char.IsControl(textString, i) || textString[i] == '\n')
						updatedTextString.Append(textString[i]);
				}
				textString = updatedTextString.ToString();

				if (font == null)
					font = DefaultDXFont;

				if (oldFont == null)
					oldFont = DefaultFont;

				// Второй раз измеряет текст. Это очень полезно для единого измерения 
				// размера строк, как показано ниже:
				if (ResizeTextsOnSizeChanged)
				{
					float sizeRatioX = textAreaSize.Width / (float)this.defaultSize.Width;
					float sizeRatioY = textAreaSize.Height / (float)this.defaultSize.Height;

					// Each scaled call creates new GDI+ and DirectX fonts, which are handed to the
					// sprite.
					oldFont = new System.Drawing.Font(oldFont.FontFamily, oldFont.Size * sizeRatioY, oldFont.Style, oldFont.Unit, oldFont.GdiCharSet, oldFont.GdiVerticalFont);
					font = new Font(font.Device, oldFont);

					clip.Width = (int)(clip.Width * sizeRatioX);
					clip.Height = (int)(clip.Height * sizeRatioY);

					clip.X = (int)(clip.X * sizeRatioX);
					clip.Y = (int)(clip.Y * sizeRatioY);
				}

				XText2D sprite = new XText2D(textString, font, oldFont, color, backColor, clip.Size, format);
				sprite.SetPosition(clip.X, clip.Y);
				this.Add(sprite);

				return sprite;
			}
		}

		/// <summary>
		/// Добавляет текст в текущую текстовую область.
		/// </summary>
		/// <param name="text">Текст для добавления.</param>
		/// <param name="font">Шрифт для экранизированного текста.</param>
		/// <param name="oldFont">Классический GDI+ шрифт, определяющий характеристики для текста. Большая часть
		/// информации берется от <paramref name="font" />.</param>
		/// <param name="color">Цвет экранизированного текста.</param>
		/// <param name="backColor">Цвет рамки для экранизированного текста.</param>
		/// <param name="clip">Размер поверхности для экранизаци.</param>
		/// <param name="relativePosition">Значение <b>true</b> указывает, что позиция текста будет
		/// пересчитаться, когда размер текстовой области изменится; иначе — <b>false</b>.</param>
		/// <param name="format">Описывает методы форматирования, которые использует Direct3D
		/// при добавлении текста. Для подробностей обратитесь к <paramref
		/// name="Microsoft.DirectX.Direct3D.DrawTextFormat" />.</param>
		/// <returns>Возвращает объект, представляющий экранизированний текст.</returns>
		private XText2D AddText([DefaultValue("")] object text, Font font, System.Drawing.Font oldFont, Color color, Color backColor, RectangleF clip, bool relativePosition, DrawTextFormat format)
		{
			lock (SyncRoot)
			{
				if (font == null)
					font = DefaultDXFont;

				if (oldFont == null)
					oldFont = DefaultFont;

				// Второй раз измеряет текст. Это очень полезно для единого измерения 
				// размера строк, как показано ниже:
				if (ResizeTextsOnSizeChanged)
				{
					float sizeRatioX = textAreaSize.Width / (float)this.defaultSize.Width;
					float sizeRatioY = textAreaSize.Height / (float)this.defaultSize.Height;

					oldFont = new System.Drawing.Font(oldFont.FontFamily, oldFont.Size * sizeRatioY, oldFont.Style, oldFont.Unit, oldFont.GdiCharSet, oldFont.GdiVerticalFont);
					font = new Font(font.Device, oldFont);

					clip.Width = clip.Width * sizeRatioX;
					clip.Height = clip.Height * sizeRatioY;

					clip.X = clip.X * sizeRatioX;
					clip.Y = clip.Y * sizeRatioY;
				}

				// The float clip is rounded to a whole size, while the position keeps its float
				// value.
				XText2D sprite = new XText2D(text, font, oldFont, color, backColor, Size.Round(clip.Size), format);
				sprite.SetPosition(clip.X, clip.Y);
				// Sprites added this way carry the flag; the shifting is done elsewhere.
				sprite.RelativePosition = relativePosition;
				this.Add(sprite);

				return sprite;
			}
		}

		/// <summary>
		/// Добавляет текст в текущую текстовую область.
		/// </summary>
		/// <param name="text">Текст для добавления.</param>
		/// <param name="font">Шрифт для экранизированного текста.</param>
		/// <param name="color">Цвет экранизированного текста.</param>
		/// <param name="clip">Размер поверхности для экранизаци.</param>
		/// <param name="format">Описывает методы форматирования, которые использует Direct3D
		/// при добавлении текста. Для подробностей обратитесь к <paramref
		/// name="Microsoft.DirectX.Direct3D.DrawTextFormat" />.</param>
		/// <returns>Возвращает объект, представляющий экранизированний текст.</returns>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public XText2D AddText([DefaultValue("")] object text, System.Drawing.Font font, Color color, Rectangle clip, DrawTextFormat format)
		{
			// Each call creates a new DirectX font from the GDI+ font; the GDI+ font is also
			// passed on so its size can be scaled.
			return AddText(text, XSpace.CreateFont(font), font, color, clip, format);
		}

		/// <summary>
		/// Добавляет текст в текущую текстовую область.
		/// </summary>
		/// <param name="text">Текст для добавления.</param>
		/// <param name="font">Шрифт для экранизированного текста.</param>
		/// <param name="color">Цвет экранизированного текста.</param>
		/// <param name="clip">Размер поверхности для экранизаци.</param>
		/// <param name="relativePosition">Значение <b>true</b> указывает, что позиция текста будет
		/// пересчитаться, когда размер текстовой области изменится; иначе — <b>false</b>.</param>
		/// <param name="format">Описывает методы форматирования, которые использует Direct3D
		/// при добавлении текста. Для подробностей обратитесь к <paramref
		/// name="Microsoft.DirectX.Direct3D.DrawTextFormat" />.</param>
		/// <returns>Возвращает объект, представляющий экранизированний текст.</returns>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public XText2D AddText([DefaultValue("")] object text, System.Drawing.Font font, Color color, RectangleF clip, bool relativePosition, DrawTextFormat format)
		{
			return AddText(text, XSpace.CreateFont(font), font, color, clip, relativePosition, format);
		}

		/// <summary>
		/// Добавляет текст в текущую текстовую область.
		/// </summary>
		/// <param name="text">Текст для добавления.</param>
		/// <param name="font">Шрифт для экранизированного текста.</param>
		/// <param name="color">Цвет экранизированного текста.</param>
		/// <param name="backColor">Цвет рамки для экранизированного текста.</param>
		/// <param name="clip">Размер поверхности для экранизаци.</param>
		/// <param name="format">Описывает методы форматирования, которые использует Direct3D при добавлении текста. Для
		/// подробностей обратитесь к <paramref name="Microsoft.DirectX.Direct3D.DrawTextFormat" />.</param>
		/// <returns>Возвращает объект, представляющий экранизированний текст.</returns>
		public XText2D AddText([DefaultValue("")] object text, System.Drawing.Font font, Color color, Color backColor, Rectangle clip, DrawTextFormat format)
		{
			return AddText(text, XSpace.CreateFont(font), font, color, backColor, clip, format);
		}

		/// <summary>
		/// Добавляет текст в текущую текстовую область.
		/// </summary>
		/// <param name="text">Текст для добавления.</param>
		/// <param name="font">Шрифт для экранизированного текста.</param>
		/// <param name="color">Цвет экранизированного текста.</param>
		/// <param name="backColor">Цвет рамки для экранизированного текста.</param>
		/// <param name="clip">Размер поверхности для экранизаци.</param>
		/// <param name="relativePosition">Значение <b>true</b> указывает, что позиция текста будет
		/// пересчитаться, когда размер текстовой области изменится; иначе — <b>false</b>.</param>
		/// <param name="format">Описывает методы форматирования, которые использует Direct3D
		/// при добавлении текста. Для подробностей обратитесь к <paramref
		/// name="Microsoft.DirectX.Direct3D.DrawTextFormat" />.</param>
		/// <returns>Возвращает объект, представляющий экранизированний текст.</returns>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public XText2D AddText([DefaultValue("")] object text, System.Drawing.Font font, Color color, Color backColor, RectangleF clip, bool relativePosition, DrawTextFormat format)
		{
			return AddText(text, XSpace.CreateFont(font), font, color, backColor, clip, relativePosition, format);
		}

		/// <summary>
		/// Добавляет текст в текущую текстовую область.
		/// </summary>
		/// <param name="text">Текст для добавления.</param>
		/// <param name="color">Цвет экранизированного текста.</param>
		/// <param name="clip">Размер поверхности для экранизаци.</param>
		/// <param name="format">Описывает методы форматирования, которые использует Direct3D
		/// при добавлении текста. Для подробностей обратитесь к <paramref
		/// name="Microsoft.DirectX.Direct3D.DrawTextFormat" />.</param>
		/// <returns>Возвращает объект, представляющий экранизированний текст.</returns>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public XText2D AddText([DefaultValue("")] object text, Color color, Rectangle clip, DrawTextFormat format)
		{
			lock (SyncRoot)
			{
				return AddText(text, DefaultDXFont, DefaultFont, color, clip, format);
			}
		}

		/// <summary>
		/// Добавляет текст в текущую текстовую область.
		/// </summary>
		/// <param name="text">Текст для добавления.</param>
		/// <param name="color">Цвет экранизированного текста.</param>
		/// <param name="backColor">Цвет рамки для экранизированного текста.</param>
		/// <param name="clip">Размер поверхности для экранизаци.</param>
		/// <param name="format">Описывает методы форматирования, которые использует Direct3D при добавлении текста. Для
		/// подробностей обратитесь к <paramref name="Microsoft.DirectX.Direct3D.DrawTextFormat" />.</param>
		/// <returns>Возвращает объект, представляющий экранизированний текст.</returns>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public XText2D AddText([DefaultValue("")] object text, Color color, Color backColor, Rectangle clip, DrawTextFormat format)
		{
			lock (SyncRoot)
			{
				return AddText(text, DefaultDXFont, DefaultFont, color, backColor, clip, format);
			}
		}

		/// <summary>
		/// Добавляет текст в текущую текстовую область.
		/// </summary>
		/// <param name="text">Текст для добавления.</param>
		/// <param name="clip">Размер поверхности для экранизаци.</param>
		/// <param name="format">Описывает методы форматирования, которые использует Direct3D
		/// при добавлении текста. Для подробностей обратитесь к <paramref
		/// name="Microsoft.DirectX.Direct3D.DrawTextFormat" />.</param>
		/// <returns>Возвращает объект, представляющий экранизированний текст.</returns>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public XText2D AddText([DefaultValue("")] object text, Rectangle clip, DrawTextFormat format)
		{
			lock (SyncRoot)
			{
				return AddText(text, DefaultColor, DefaultBackColor, clip, format);
			}
		}

		/// <summary>
		/// Добавляет текст в текущую текстовую область.
		/// </summary>
		/// <param name="text">Текст для добавления.</param>
		/// <param name="font">Шрифт для экранизированного текста.</param>
		/// <param name="color">Цвет экранизированного текста.</param>
		/// <param name="x">Позиция текста.</param>
		/// <param name="y">Позиция текста.</param>
		/// <param name="format">Описывает методы форматирования, которые использует Direct3D
		/// при добавлении текста. Для подробностей обратитесь к <paramref
		/// name="Microsoft.DirectX.Direct3D.DrawTextFormat" />.</param>
		/// <returns>Возвращает объект, представляющий экранизированний текст.</returns>
		public XText2D AddText([DefaultValue("")] object text, System.Drawing.Font font, Color color, int x, int y, DrawTextFormat format)
		{
			// A zero-size rectangle cannot clip, so NoClip is always added to the caller's format.
			return this.AddText(text, font, color, new Rectangle(x, y, 0, 0), format | DrawTextFormat.NoClip);
		}

		/// <summary>
		/// Добавляет текст в текущую текстовую область.
		/// </summary>
		/// <param name="text">Текст для добавления.</param>
		/// <param name="font">Шрифт для экранизированного текста.</param>
		/// <param name="color">Цвет экранизированного текста.</param>
		/// <param name="x">Позиция текста.</param>
		/// <param name="y">Позиция текста.</param>
		/// <param name="relativePosition">Значение <b>true</b> указывает, что позиция текста будет
		/// пересчитаться, когда размер текстовой области изменится; иначе — <b>false</b>.</param>
		/// <param name="format">Описывает методы форматирования, которые использует Direct3D
		/// при добавлении текста. Для подробностей обратитесь к <paramref
		/// name="Microsoft.DirectX.Direct3D.DrawTextFormat" />.</param>
		/// <returns>Возвращает объект, представляющий экранизированний текст.</returns>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public XText2D AddText([DefaultValue("")] object text, System.Drawing.Font font, Color color, float x, float y, bool relativePosition, DrawTextFormat format)
		{
			return AddText(text, font, color, new RectangleF(x, y, 0, 0), relativePosition, format | DrawTextFormat.NoClip);
		}

		/// <summary>
		/// Добавляет текст в текущую текстовую область.
		/// </summary>
		/// <param name="text">Текст для добавления.</param>
		/// <param name="font">Шрифт для экранизированного текста.</param>
		/// <param name="color">Цвет экранизированного текста.</param>
		/// <param name="x">Позиция текста.</param>
		/// <param name="y">Позиция текста.</param>
		/// <returns>Возвращает объект, представляющий экранизированний текст.</returns>
		public XText2D AddText([DefaultValue("")] object text, System.Drawing.Font font, Color color, int x, int y)
		{
			return AddText(text, font, color, new Rectangle(x, y, 0, 0), DrawTextFormat.NoClip);
		}

		/// <summary>
		/// Добавляет текст в текущую текстовую область.
		/// </summary>
		/// <param name="text">Текст для добавления.</param>
		/// <param name="font">Шрифт для экранизированного текста.</param>
		/// <param name="color">Цвет экранизированного текста.</param>
		/// <param name="point">Позиция текста.</param>
		/// <returns>Возвращает объект, представляющий экранизированний текст.</returns>
		public XText2D AddText([DefaultValue("")] object text, System.Drawing.Font font, Color color, Point point)
		{
			return AddText(text, font, color, new Rectangle(point.X, point.Y, 0, 0), DrawTextFormat.NoClip);
		}

		/// <summary>
		/// Добавляет текст в текущую текстовую область.
		/// </summary>
		/// <param name="text">Текст для добавления.</param>
		/// <param name="font">Шрифт для экранизированного текста.</param>
		/// <param name="color">Цвет экранизированного текста.</param>
		/// <param name="x">Позиция текста.</param>
		/// <param name="y">Позиция текста.</param>
		/// <param name="relativePosition">Значение <b>true</b> указывает, что позиция текста будет
		/// пересчитаться, когда размер текстовой области изменится; иначе — <b>false</b>.</param>
		/// <returns>Возвращает объект, представляющий экранизированний текст.</returns>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public XText2D AddText([DefaultValue("")] object text, System.Drawing.Font font, Color color, float x, float y, bool relativePosition)
		{
			return AddText(text, font, color, new RectangleF(x, y, 0, 0), relativePosition, DrawTextFormat.NoClip);
		}

		/// <summary>
		/// Добавляет текст в текущую текстовую область.
		/// </summary>
		/// <param name="text">Текст для добавления.</param>
		/// <param name="font">Шрифт для экранизированного текста.</param>
		/// <param name="color">Цвет экранизированного текста.</param>
		/// <param name="x">Позиция текста.</param>
		/// <param name="y">Позиция текста.</param>
		/// <param name="width">Ширина текстовой области.</param>
		/// <param name="height">Высота текстовой области.</param>
		/// <returns>Возвращает объект, представляющий экранизированний текст.</returns>
		public XText2D AddText([DefaultValue("")] object text, System.Drawing.Font font, Color color, int x, int y, int width, int height)
		{
			// With an explicit size the format is None, so the text is clipped to width and
			// height.
			return AddText(text, font, color, new Rectangle(x, y, width, height), DrawTextFormat.None);
		}

		/// <summary>
		/// Добавляет текст в текущую текстовую область.
		/// </summary>
		/// <param name="text">Текст для добавления.</param>
		/// <param name="font">Шрифт для экранизированного текста.</param>
		/// <param name="color">Цвет экранизированного текста.</param>
		/// <param name="x">Позиция текста.</param>
		/// <param name="y">Позиция текста.</param>
		/// <param name="width">Ширина текстовой области.</param>
		/// <param name="height">Высота текстовой области.</param>
		/// <param name="format">Описывает методы форматирования, которые использует Direct3D
		/// при добавлении текста. Для подробностей обратитесь к <paramref
		/// name="Microsoft.DirectX.Direct3D.DrawTextFormat" />.</param>
		/// <returns>Возвращает объект, представляющий экранизированний текст.</returns>
		public XText2D AddText([DefaultValue("")] object text, System.Drawing.Font font, Color color, int x, int y, int width, int height, DrawTextFormat format)
		{
			return AddText(text, font, color, new Rectangle(x, y, width, height), format);
		}

		/// <summary>
		/// Добавляет текст в текущую текстовую область.
		/// </summary>
		/// <param name="text">Текст для добавления.</param>
		/// <param name="font">Шрифт для экранизированного текста.</param>
		/// <param name="color">Цвет экранизированного текста.</param>
		/// <param name="x">Позиция текста.</param>
		/// <param name="y">Позиция текста.</param>
		/// <param name="relativePosition">Значение <b>true</b> указывает, что позиция текста будет
		/// пересчитаться, когда размер текстовой области изменится; иначе — <b>false</b>.</param>
		/// <param name="width">Ширина текстовой области.</param>
		/// <param name="height">Высота текстовой области.</param>
		/// <returns>Возвращает объект, представляющий экранизированний текст.</returns>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public XText2D AddText([DefaultValue("")] object text, System.Drawing.Font font, Color color, float x, float y, bool relativePosition, int width, int height)
		{
			return AddText(text, font, color, new RectangleF(x, y, width, height), relativePosition, DrawTextFormat.None);
		}

		/// <summary>
		/// Добавляет текст в текущую текстовую область.
		/// </summary>
		/// <param name="text">Текст для добавления.</param>
		/// <param name="font">Шрифт для экранизированного текста.</param>
		/// <param name="color">Цвет экранизированного текста.</param>
		/// <param name="x">Позиция текста.</param>
		/// <param name="y">Позиция текста.</param>
		/// <param name="relativePosition">Значение <b>true</b> указывает, что позиция текста будет
		/// пересчитаться, когда размер текстовой области изменится; иначе — <b>false</b>.</param>
		/// <param name="width">Ширина текстовой области.</param>
		/// <param name="height">Высота текстовой области.</param>
		/// <param name="format">Описывает методы форматирования, которые использует Direct3D
		/// при добавлении текста. Для подробностей обратитесь к <paramref
		/// name="Microsoft.DirectX.Direct3D.DrawTextFormat" />.</param>
		/// <returns>Возвращает объект, представляющий экранизированний текст.</returns>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public XText2D AddText([DefaultValue("")] object text, System.Drawing.Font font, Color color, float x, float y, bool relativePosition, int width, int height, DrawTextFormat format)
		{
			return AddText(text, font, color, new RectangleF(x, y, width, height), relativePosition, format);
		}

		/// <summary>
		/// Добавляет текст в текущую текстовую область.
		/// </summary>
		/// <param name="text">Текст для добавления.</param>
		/// <param name="font">Шрифт для экранизированного текста.</param>
		/// <param name="color">Цвет экранизированного текста.</param>
		/// <param name="backColor">Цвет рамки для экранизированного текста.</param>
		/// <param name="x">Позиция текста.</param>
		/// <param name="y">Позиция текста.</param>
		/// <returns>Возвращает объект, представляющий экранизированний текст.</returns>
		public XText2D AddText([DefaultValue("")] object text, System.Drawing.Font font, Color color, Color backColor, int x, int y)
		{
			return AddText(text, font, color, backColor, new Rectangle(x, y, 0, 0), DrawTextFormat.NoClip);
		}

		/// <summary>
		/// Добавляет текст в текущую текстовую область.
		/// </summary>
		/// <param name="text">Текст для добавления.</param>
		/// <param name="font">Шрифт для экранизированного текста.</param>
		/// <param name="color">Цвет экранизированного текста.</param>
		/// <param name="backColor">Цвет рамки для экранизированного текста.</param>
		/// <param name="point">Позиция текста.</param>
		/// <returns>Возвращает объект, представляющий экранизированний текст.</returns>
		public XText2D AddText([DefaultValue("")] object text, System.Drawing.Font font, Color color, Color backColor, Point point)
		{
			return AddText(text, font, color, backColor, new Rectangle(point.X, point.Y, 0, 0), DrawTextFormat.NoClip);
		}

		/// <summary>
		/// Добавляет текст в текущую текстовую область.
		/// </summary>
		/// <param name="text">Текст для добавления.</param>
		/// <param name="font">Шрифт для экранизированного текста.</param>
		/// <param name="color">Цвет экранизированного текста.</param>
		/// <param name="backColor">Цвет рамки для экранизированного текста.</param>
		/// <param name="x">Позиция текста.</param>
		/// <param name="y">Позиция текста.</param>
		/// <param name="relativePosition">Значение <b>true</b> указывает, что позиция текста будет
		/// пересчитаться, когда размер текстовой области изменится; иначе — <b>false</b>.</param>
		/// <returns>Возвращает объект, представляющий экранизированний текст.</returns>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public XText2D AddText([DefaultValue("")] object text, System.Drawing.Font font, Color color, Color backColor, float x, float y, bool relativePosition)
		{
			return AddText(text, font, color, backColor, new RectangleF(x, y, 0, 0), relativePosition, DrawTextFormat.NoClip);
		}

		/// <summary>
		/// Добавляет текст в текущую текстовую область.
		/// </summary>
		/// <param name="text">Текст для добавления.</param>
		/// <param name="font">Шрифт для экранизированного текста.</param>
		/// <param name="color">Цвет экранизированного текста.</param>
		/// <param name="backColor">Цвет рамки для экранизированного текста.</param>
		/// <param name="x">Позиция текста.</param>
		/// <param name="y">Позиция текста.</param>
		/// <param name="relativePosition">Значение <b>true</b> указывает, что позиция текста будет
		/// пересчитаться, когда размер текстовой области изменится; иначе — <b>false</b>.</param>
		/// <param name="format">Описывает методы форматирования, которые использует Direct3D при
		/// добавлении текста. Для подробностей обратитесь к <paramref
		/// name="Microsoft.DirectX.Direct3D.DrawTextFormat" />.</param>
		/// <returns>Возвращает объект, представляющий экранизированний текст.</returns>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public XText2D AddText([DefaultValue("")] object text, System.Drawing.Font font, Color color, Color backColor, float x, float y, bool relativePosition, DrawTextFormat format)
		{
			return AddText(text, font, color, backColor, new RectangleF(x, y, 0, 0), relativePosition, format | DrawTextFormat.NoClip);
		}

		/// <summary>
		/// Добавляет текст в текущую текстовую область.
		/// </summary>
		/// <param name="text">Текст для добавления.</param>
		/// <param name="font">Шрифт для экранизированного текста.</param>
		/// <param name="color">Цвет экранизированного текста.</param>
		/// <param name="backColor">Цвет рамки для экранизированного текста.</param>
		/// <param name="x">Позиция текста.</param>
		/// <param name="y">Позиция текста.</param>
		/// <param name="width">Ширина текстовой области.</param>
		/// <param name="height">Высота текстовой области.</param>
		/// <returns>Возвращает объект, представляющий экранизированний текст.</returns>
		public XText2D AddText([DefaultValue("")] object text, System.Drawing.Font font, Color color, Color backColor, int x, int y, int width, int height)
		{
			return AddText(text, font, color, backColor, new Rectangle(x, y, width, height), DrawTextFormat.None);
		}

		/// <summary>
		/// Добавляет текст в текущую текстовую область.
		/// </summary>
		/// <param name="text">Текст для добавления.</param>
		/// <param name="font">Шрифт для экранизированного текста.</param>
		/// <param name="color">Цвет экранизированного текста.</param>
		/// <param name="backColor">Цвет рамки для экранизированного текста.</param>
		/// <param name="x">Позиция текста.</param>
		/// <param name="y">Позиция текста.</param>
		/// <param name="relativePosition">Значение <b>true</b> указывает, что позиция текста будет
		/// пересчитаться, когда размер текстовой области изменится; иначе — <b>false</b>.</param>
		/// <param name="width">Ширина текстовой области.</param>
		/// <param name="height">Высота текстовой области.</param>
		/// <returns>Возвращает объект, представляющий экранизированний текст.</returns>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public XText2D AddText([DefaultValue("")] object text, System.Drawing.Font font, Color color, Color backColor, float x, float y, bool relativePosition, int width, int height)
		{
			return AddText(text, font, color, backColor, new RectangleF(x, y, width, height), relativePosition, DrawTextFormat.None);
		}

		/// <summary>
		/// Добавляет текст в текущую текстовую область.
		/// </summary>
		/// <param name="text">Текст для добавления.</param>
		/// <param name="font">Шрифт для экранизированного текста.</param>
		/// <param name="color">Цвет экранизированного текста.</param>
		/// <param name="backColor">Цвет рамки для экранизированного текста.</param>
		/// <param name="x">Позиция текста.</param>
		/// <param name="y">Позиция текста.</param>
		/// <param name="format">Описывает методы форматирования, которые использует Direct3D
		/// при добавлении текста. Для подробностей обратитесь к <paramref
		/// name="Microsoft.DirectX.Direct3D.DrawTextFormat" />.</param>
		/// <returns>Возвращает объект, представляющий экранизированний текст.</returns>
		public XText2D AddText([DefaultValue("")] object text, System.Drawing.Font font, Color color, Color backColor, int x, int y, DrawTextFormat format)
		{
			return AddText(text, font, color, backColor, new Rectangle(x, y, 0, 0), format | DrawTextFormat.NoClip);
		}

		/// <summary>
		/// Добавляет текст в текущую текстовую область.
		/// </summary>
		/// <param name="text">Текст для добавления.</param>
		/// <param name="font">Шрифт для экранизированного текста.</param>
		/// <param name="color">Цвет экранизированного текста.</param>
		/// <param name="backColor">Цвет рамки для экранизированного текста.</param>
		/// <param name="x">Позиция текста.</param>
		/// <param name="y">Позиция текста.</param>
		/// <param name="width">Ширина текстовой области.</param>
		/// <param name="height">Высота текстовой области.</param>
		/// <param name="format">Описывает методы форматирования, которые использует Direct3D
		/// при добавлении текста. Для подробностей обратитесь к <paramref
		/// name="Microsoft.DirectX.Direct3D.DrawTextFormat" />.</param>
		/// <returns>Возвращает объект, представляющий экранизированний текст.</returns>
		public XText2D AddText([DefaultValue("")] object text, System.Drawing.Font font, Color color, Color backColor, int x, int y, int width, int height, DrawTextFormat format)
		{
			return AddText(text, font, color, backColor, new Rectangle(x, y, width, height), format);
		}

		/// <summary>
		/// Добавляет текст в текущую текстовую область.
		/// </summary>
		/// <param name="text">Текст для добавления.</param>
		/// <param name="font">Шрифт для экранизированного текста.</param>
		/// <param name="color">Цвет экранизированного текста.</param>
		/// <param name="backColor">Цвет рамки для экранизированного текста.</param>
		/// <param name="x">Позиция текста.</param>
		/// <param name="y">Позиция текста.</param>
		/// <param name="relativePosition">Значение <b>true</b> указывает, что позиция текста будет
		/// пересчитаться, когда размер текстовой области изменится; иначе — <b>false</b>.</param>
		/// <param name="width">Ширина текстовой области.</param>
		/// <param name="height">Высота текстовой области.</param>
		/// <param name="format">Описывает методы форматирования, которые использует Direct3D при
		/// добавлении текста. Для подробностей обратитесь к <paramref
		/// name="Microsoft.DirectX.Direct3D.DrawTextFormat" />.</param>
		/// <returns>Возвращает объект, представляющий экранизированний текст.</returns>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public XText2D AddText([DefaultValue("")] object text, System.Drawing.Font font, Color color, Color backColor, float x, float y, bool relativePosition, int width, int height, DrawTextFormat format)
		{
			return AddText(text, font, color, backColor, new RectangleF(x, y, width, height), relativePosition, format);
		}

		/// <summary>
		/// Добавляет текст в текущую текстовую область.
		/// </summary>
		/// <param name="text">Текст для добавления.</param>
		/// <param name="font">Шрифт для экранизированного текста.</param>
		/// <param name="x">Позиция текста.</param>
		/// <param name="y">Позиция текста.</param>
		/// <returns>Возвращает объект, представляющий экранизированний текст.</returns>
		public XText2D AddText([DefaultValue("")] object text, System.Drawing.Font font, int x, int y)
		{
			lock (SyncRoot)
			{
				return AddText(text, font, DefaultColor, x, y);
			}
		}

		/// <summary>
		/// Добавляет текст в текущую текстовую область.
		/// </summary>
		/// <param name="text">Текст для добавления.</param>
		/// <param name="font">Шрифт для экранизированного текста.</param>
		/// <param name="point">Позиция текста.</param>
		/// <returns>Возвращает объект, представляющий экранизированний текст.</returns>
		public XText2D AddText([DefaultValue("")] object text, System.Drawing.Font font, Point point)
		{
			lock (SyncRoot)
			{
				return AddText(text, font, DefaultColor, point.X, point.Y);
			}
		}

		/// <summary>
		/// Добавляет текст в текущую текстовую область.
		/// </summary>
		/// <param name="text">Текст для добавления.</param>
		/// <param name="font">Шрифт для экранизированного текста.</param>
		/// <param name="x">Позиция текста.</param>
		/// <param name="y">Позиция текста.</param>
		/// <param name="relativePosition">Значение <b>true</b> указывает, что позиция текста будет
		/// пересчитаться, когда размер текстовой области изменится; иначе — <b>false</b>.</param>
		/// <returns>Возвращает объект, представляющий экранизированний текст.</returns>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public XText2D AddText([DefaultValue("")] object text, System.Drawing.Font font, float x, float y, bool relativePosition)
		{
			lock (SyncRoot)
			{
				return AddText(text, font, DefaultColor, x, y, relativePosition);
			}
		}

		/// <summary>
		/// Добавляет текст в текущую текстовую область.
		/// </summary>
		/// <param name="text">Текст для добавления.</param>
		/// <param name="color">Цвет экранизированного текста.</param>
		/// <param name="x">Позиция текста.</param>
		/// <param name="y">Позиция текста.</param>
		/// <returns>Возвращает объект, представляющий экранизированний текст.</returns>
		public XText2D AddText([DefaultValue("")] object text, Color color, int x, int y)
		{
			lock (SyncRoot)
			{
				return AddText(text, DefaultFont, color, x, y);
			}
		}

		/// <summary>
		/// Добавляет текст в текущую текстовую область.
		/// </summary>
		/// <param name="text">Текст для добавления.</param>
		/// <param name="color">Цвет экранизированного текста.</param>
		/// <param name="point">Позиция текста.</param>
		/// <returns>Возвращает объект, представляющий экранизированний текст.</returns>
		public XText2D AddText([DefaultValue("")] object text, Color color, Point point)
		{
			lock (SyncRoot)
			{
				return AddText(text, DefaultFont, color, point.X, point.Y);
			}
		}

		/// <summary>
		/// Добавляет текст в текущую текстовую область.
		/// </summary>
		/// <param name="text">Текст для добавления.</param>
		/// <param name="color">Цвет экранизированного текста.</param>
		/// <param name="x">Позиция текста.</param>
		/// <param name="y">Позиция текста.</param>
		/// <param name="relativePosition">Значение <b>true</b> указывает, что позиция текста будет
		/// пересчитаться, когда размер текстовой области изменится; иначе — <b>false</b>.</param>
		/// <returns>Возвращает объект, представляющий экранизированний текст.</returns>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public XText2D AddText([DefaultValue("")] object text, Color color, float x, float y, bool relativePosition)
		{
			lock (SyncRoot)
			{
				return AddText(text, DefaultFont, color, x, y, relativePosition);
			}
		}

		/// <summary>
		/// Добавляет текст в текущую текстовую область.
		/// </summary>
		/// <param name="text">Текст для добавления.</param>
		/// <param name="color">Цвет экранизированного текста.</param>
		/// <param name="backColor">Цвет рамки для экранизированного текста.</param>
		/// <param name="x">Позиция текста.</param>
		/// <param name="y">Позиция текста.</param>
		/// <returns>Возвращает объект, представляющий экранизированний текст.</returns>
		public XText2D AddText([DefaultValue("")] object text, Color color, Color backColor, int x, int y)
		{
			lock (SyncRoot)
			{
				return AddText(text, DefaultFont, color, backColor, x, y);
			}
		}

		/// <summary>
		/// Добавляет текст в текущую текстовую область.
		/// </summary>
		/// <param name="text">Текст для добавления.</param>
		/// <param name="color">Цвет экранизированного текста.</param>
		/// <param name="backColor">Цвет рамки для экранизированного текста.</param>
		/// <param name="point">Позиция текста.</param>
		/// <returns>Возвращает объект, представляющий экранизированний текст.</returns>
		public XText2D AddText([DefaultValue("")] object text, Color color, Color backColor, Point point)
		{
			lock (SyncRoot)
			{
				return AddText(text, DefaultFont, color, backColor, point.X, point.Y);
			}
		}

		/// <summary>
		/// Добавляет текст в текущую текстовую область.
		/// </summary>
		/// <param name="text">Текст для добавления.</param>
		/// <param name="color">Цвет экранизированного текста.</param>
		/// <param name="backColor">Цвет рамки для экранизированного текста.</param>
		/// <param name="x">Позиция текста.</param>
		/// <param name="y">Позиция текста.</param>
		/// <param name="relativePosition">Значение <b>true</b> указывает, что позиция текста будет
		/// пересчитаться, когда размер текстовой области изменится; иначе — <b>false</b>.</param>
		/// <returns>Возвращает объект, представляющий экранизированний текст.</returns>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public XText2D AddText([DefaultValue("")] object text, Color color, Color backColor, float x, float y, bool relativePosition)
		{
			lock (SyncRoot)
			{
				return AddText(text, DefaultFont, color, backColor, x, y, relativePosition);
			}
		}

		/// <summary>
		/// Добавляет текст в текущую текстовую область.
		/// </summary>
		/// <param name="text">Текст для добавления.</param>
		/// <param name="x">Позиция текста.</param>
		/// <param name="y">Позиция текста.</param>
		/// <returns>Возвращает объект, представляющий экранизированний текст.</returns>
		public XText2D AddText([DefaultValue("")] object text, int x, int y)
		{
			lock (SyncRoot)
			{
				return AddText(text, DefaultColor, x, y);
			}
		}

		/// <summary>
		/// Добавляет текст в текущую текстовую область.
		/// </summary>
		/// <param name="text">Текст для добавления.</param>
		/// <param name="point">Позиция текста.</param>
		/// <returns>Возвращает объект, представляющий экранизированний текст.</returns>
		public XText2D AddText([DefaultValue("")] object text, Point point)
		{
			lock (SyncRoot)
			{
				return AddText(text, DefaultColor, point.X, point.Y);
			}
		}

		/// <summary>
		/// Добавляет текст в текущую текстовую область.
		/// </summary>
		/// <param name="text">Текст для добавления.</param>
		/// <param name="x">Позиция текста.</param>
		/// <param name="y">Позиция текста.</param>
		/// <param name="relativePosition">Значение <b>true</b> указывает, что позиция текста будет
		/// пересчитаться, когда размер текстовой области изменится; иначе — <b>false</b>.</param>
		/// <returns>Возвращает объект, представляющий экранизированний текст.</returns>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public XText2D AddText([DefaultValue("")] object text, float x, float y, bool relativePosition)
		{
			lock (SyncRoot)
			{
				return AddText(text, DefaultColor, x, y, relativePosition);
			}
		}

		/// <summary>
		/// Добавляет текст в текущую текстовую область.
		/// </summary>
		/// <param name="text">Текст для добавления.</param>
		/// <param name="font">Шрифт для экранизированного текста.</param>
		/// <param name="color">Цвет экранизированного текста.</param>
		/// <param name="backColor">Цвет рамки для экранизированного текста.</param>
		/// <returns>Возвращает объект, представляющий экранизированний текст.</returns>
		public XText2D AddText([DefaultValue("")] object text, System.Drawing.Font font, Color color, Color backColor)
		{
			lock (SyncRoot)
			{
				// A null text is treated as an empty string, so the cursor stays put and an empty
				// sprite is still added.
				if (text == null)
					text = string.Empty;

				string textString = text.ToString();
				// Measurement uses a DirectX font created from the given font, with NoClip and
				// multi-line rules.
				Size fontSize = this.MeasureString(textString, font).Size;
				Font fontDX = XSpace.CreateFont(font);
				int fontModifier = 0;

				if (fontDX != null)
				{
					// The DirectX font height can be negative (character height rather than cell
					// height), so the absolute value is used as the line-height measure.
					fontModifier = Math.Abs(fontDX.Description.Height);

					// maxLineHeight keeps the tallest item on the current line between calls, so
					// mixed fonts on one line advance by the tallest.
					if (fontModifier > maxLineHeight)
						maxLineHeight = fontModifier;
				}

				// работа с обратной кареткой (ввод из клавиатуры и т.д.):
				if (textString == "\b")
				{
					textString = string.Empty;
					bool updated = false;

					for (int i = this.Sprites.Count - 1; i >= 0; i--)
					{
						XText2D sprite = this[i];

						if (text == null)
							continue;

						// The indexer returns null for any sprite that is not XText2D, so a null
						// here means the newest item is a tile; it is removed whole and the cursor
						// goes back to its place.
						if (sprite == null)
						{
							XSprite tileSprite = Sprites[i];
							textPos.X = (int)tileSprite.X;

							global::MELMEREN.Baltie2D.Baltie2DPanel owner = this.panel as global::MELMEREN.Baltie2D.Baltie2DPanel;

							if (owner == null)
								break;

							// Tiles store Y measured from the bottom of the owner panel (see the
							// tile overload); this converts it back to a top-down text Y using the
							// same FieldHeight offset.
							textPos.Y = owner.Height - owner.BaltieArea.FieldHeight - (int)tileSprite.Y;
							Sprites.Remove(tileSprite);
							updated = true;
							break;
						}

						if (sprite.Text.Length == 0)
							continue;

						// A negative Y means the sprite has been scrolled off the top; everything
						// is scrolled back by that amount so the edited line is visible again.
						// Text and tiles move in opposite directions for the same reason as in the
						// scroll step.
						if (sprite.Y < 0f)
						{
							float yNextSprite = sprite.Y;
							for (int j = Sprites.Count - 1; j >= 0; j--)
							{
								if (Sprites[j] is XText2D)
									Sprites[j].Y -= yNextSprite;
								else
									Sprites[j].Y += yNextSprite;
							}
						}

						if (sprite.Text.Length > 1)
						{
							sprite.Text = sprite.Text.Substring(0, sprite.Text.Length - 1);
							Size spriteSize = MeasureString(sprite.Text, sprite.DXFont, sprite.Format, sprite.Color).Size;
							// After trimming, the cursor sits just past the remaining text, so the
							// next typed character continues the same sprite line.
							textPos.X = (int)sprite.X + spriteSize.Width;
							textPos.Y = (int)sprite.Y;
							updated = true;
							break;
						}
						else if (sprite.Text.Length == 1)
						{
							sprite.Text = string.Empty;
							textPos.X = (int)sprite.X;
							textPos.Y = (int)sprite.Y;
							updated = true;
							// A sprite whose last character is deleted is removed and disposed
							// rather than left empty; the cursor takes its old position.
							sprite.Remove();
							sprite.Dispose();
							break;
						}
					}

					// If nothing could be erased, the cursor returns to the origin.
					if (!updated)
					{
						textPos.X = 0;
						textPos.Y = 0;
					}
				}
				else
				{
					// Wrap only when the piece would overflow and the cursor is not already at
					// column 0; a piece wider than the whole area starts a line rather than
					// wrapping forever. The line advance uses the tallest height seen on the line
					// so far, then resets it for the next line.
					if (textPos.X + fontSize.Width > textAreaSize.Width && textPos.X != 0)
					{
						textPos.X = 0;
						textPos.Y += maxLineHeight;
						maxLineHeight = 0;
					}

					// A lone newline is drawn as a zero-width space at the cursor so the line
					// keeps an object of the right height, then the cursor moves to the start of
					// the next line and the piece itself becomes empty.
					if (textString == Environment.NewLine || textString == "\n")
					{
						AddText("\u200B", font, color, backColor, textPos.X, textPos.Y);
						textPos.X = 0;
						textString = string.Empty;

						if (fontDX != null)
							fontSize.Height = fontModifier;

						textPos.Y += maxLineHeight;
						maxLineHeight = 0;
					}

					// When the next piece would fall below the bottom edge, everything scrolls up
					// by the overflow. Example: height 200, cursor Y 190, font height 16 gives an
					// overflow of 6, so the cursor goes to Y 184 and every sprite moves 6. Text
					// sprites subtract and tile sprites add because tiles are placed with Y
					// measured from the bottom (see the tile overload below).
					if (fontSize.Height + textPos.Y > textAreaSize.Height)
					{
						int addition = (fontSize.Height + textPos.Y) - textAreaSize.Height;
						textPos.Y -= addition;

						for (int i = 0; i < Sprites.Count; i++)
						{
							if (Sprites[i] is XText2D)
								Sprites[i].Y -= addition;
							else
								Sprites[i].Y += addition;
						}
					}
				}

				// This is added even when the text is empty, such as after a newline or backspace.
				XText2D newText = AddText(textString, font, color, backColor, textPos.X, textPos.Y);

				if (textString == null || textString.Length == 0)
					return newText;

				// если текст уже внутри области, то даже символ новой строки будет добавлен. Необходимо беспокоится только о «maxLineHeight»; иначе — установить его равным fontModifier — позволяет выводить текст в правильном порядке:
				int newLineChar = textString.LastIndexOf('\n');

				if (newLineChar > -1)
				{
					// Only the part after the last newline sets the horizontal cursor. Its width
					// is measured on its own because the full-text width is the widest line, not
					// the last one.
					int lastLineLength = this.MeasureString(textString.Substring(newLineChar + 1), font).Width;

					if (lastLineLength > 0)
					{
						textPos.X += lastLineLength;
						// fontSize.Height covers every line of the text; subtracting one line
						// height gives how far the last line starts below the first.
						textPos.Y += (fontSize.Height - fontModifier);
					}
					else
					{
						textPos.X = 0;
						// The larger of the extra height past one line and the tallest item on the
						// current line is used, so a tall inline tile is not overlapped by the
						// next line.
						textPos.Y += (((fontSize.Height - fontModifier) > maxLineHeight)) ? fontSize.Height - fontModifier : maxLineHeight;
					}

					// A trailing partial line keeps the current font height as its running line
					// height; a text ending in a break leaves the new line empty, so the height
					// starts from 0.
					if (!(textString.EndsWith(Environment.NewLine) || textString.EndsWith("\n")) && (fontDX != null))
						maxLineHeight = fontModifier;
					else
						maxLineHeight = 0;
				}
				else
				{
					// A single-line piece only moves the cursor right by its measured width; the
					// line height was already updated above.
					textPos.X += fontSize.Width;
				}

				return newText;
			}
		}

		/// <summary>
		/// Добавляет текст в текущую текстовую область.
		/// </summary>
		/// <param name="text">Текст для добавления.</param>
		/// <param name="font">Шрифт для экранизированного текста.</param>
		/// <param name="color">Цвет экранизированного текста.</param>
		/// <returns>Возвращает объект, представляющий экранизированний текст.</returns>
		public XText2D AddText([DefaultValue("")] object text, System.Drawing.Font font, Color color)
		{
			lock (SyncRoot)
			{
				return AddText(text, font, color, DefaultBackColor);
			}
		}

		/// <summary>
		/// Добавляет текст в текущую текстовую область.
		/// </summary>
		/// <param name="text">Текст для добавления.</param>
		/// <param name="font">Шрифт для экранизированного текста.</param>
		/// <returns>Возвращает объект, представляющий экранизированний текст.</returns>
		public XText2D AddText([DefaultValue("")] object text, System.Drawing.Font font)
		{
			lock (SyncRoot)
			{
				return AddText(text, font, DefaultColor);
			}
		}

		/// <summary>
		/// Добавляет текст в текущую текстовую область.
		/// </summary>
		/// <param name="text">Текст для добавления.</param>
		/// <param name="color">Цвет экранизированного текста.</param>
		/// <returns>Возвращает объект, представляющий экранизированний текст.</returns>
		public XText2D AddText([DefaultValue("")] object text, Color color)
		{
			lock (SyncRoot)
			{
				return AddText(text, DefaultFont, color);
			}
		}

		/// <summary>
		/// Добавляет текст в текущую текстовую область.
		/// </summary>
		/// <param name="text">Текст для добавления.</param>
		/// <param name="color">Цвет экранизированного текста.</param>
		/// <param name="backColor">Цвет рамки для экранизированного текста.</param>
		/// <returns>Возвращает объект, представляющий экранизированний текст.</returns>
		public XText2D AddText([DefaultValue("")] object text, Color color, Color backColor)
		{
			lock (SyncRoot)
			{
				return AddText(text, DefaultFont, color, backColor);
			}
		}

		/// <summary>
		/// Добавляет текст в текущую текстовую область.
		/// </summary>
		/// <param name="text">Текст для добавления.</param>
		/// <returns>Возвращает объект, представляющий экранизированний текст.</returns>
		public XText2D AddText([DefaultValue("")] object text)
		{
			lock (SyncRoot)
			{
				return AddText(text, DefaultColor);
			}
		}

		/// <summary>
		/// Выводит плитку в текущую позицию текстовой области.
		/// </summary>
		/// <param name="tile">Плитка, выводимая в текущую область.</param>
		public XSprite2D AddText(MELMEREN.Baltie2D.Baltie2DTileDrawable tile)
		{
			lock (SyncRoot)
			{
				// Tiles are supported only when the owner panel is a Baltie2DPanel; otherwise null
				// is returned.
				if (!(this.panel is global::MELMEREN.Baltie2D.Baltie2DPanel))
					return null;

				// The panel lock is taken inside this area's lock; other code that takes both must
				// use the same order.
				lock (panel.SyncRoot)
				{
					global::MELMEREN.Baltie2D.Baltie2DPanel owner = this.panel as global::MELMEREN.Baltie2D.Baltie2DPanel;

					// A tile counts toward the current line height like text does, so the
					// following line clears it.
					if (owner.BaltieArea.FieldHeight > maxLineHeight)
						maxLineHeight = owner.BaltieArea.FieldHeight;

					// Wrap when the tile would cross the right edge. Unlike text, this also
					// happens at column 0.
					if (owner.TextArea2D.textPos.X + owner.BaltieArea.FieldWidth > owner.TextArea2D.TextAreaSize.Width)
					{
						owner.TextArea2D.textPos.X = 0;
						owner.TextArea2D.textPos.Y += maxLineHeight;
					}

					// Scroll up when the tile would cross the bottom edge. Example: height 300,
					// cursor Y 290, field height 32 gives a shift of 22.
					if (owner.TextArea2D.textPos.Y + owner.BaltieArea.FieldHeight > owner.TextArea2D.TextAreaSize.Height)
					{
						int yNext = owner.TextArea2D.textPos.Y + owner.BaltieArea.FieldHeight - owner.TextArea2D.TextAreaSize.Height;
						owner.TextArea2D.textPos.Y -= yNext;

						XSprite.XSpriteCollection ownerSprites = owner.TextArea2D.Sprites;
						for (int i = 0; i < ownerSprites.Count; i++)
						{
							if (ownerSprites[i] is XText2D)
								ownerSprites[i].Y -= yNext;
							else
								ownerSprites[i].Y += yNext;
						}
					}

					XSprite2D xSprite = this.AddText(tile, textPos.X, textPos.Y);
					// The cursor advances by exactly one field width per tile.
					textPos.X += owner.BaltieArea.FieldWidth;

					return xSprite;
				}
			}
		}

		/// <summary>
		/// Выводит плитки в текстовую область.
		/// </summary>
		/// <param name="tiles">Плитки, выводимые в текущую область.</param>
		public XSprite2D AddText(params global::MELMEREN.Baltie2D.Baltie2DTileDrawable[] tiles)
		{
			lock (SyncRoot)
			{
				// The returned XSprite2D groups the placed tiles. Each tile is also added to this
				// area on its own, and a tile that cannot be placed adds null to the group.
				XSprite2D sprite = new XSprite2D();

				foreach (global::MELMEREN.Baltie2D.Baltie2DTileDrawable tile in tiles)
				{
					sprite.Add(this.AddText(tile));
				}

				return sprite;
			}
		}

		/// <summary>
		/// Выводит плитку в текстовую область.
		/// </summary>
		/// <param name="tile">Выводимая плитка.</param>
		/// <param name="x">Горизонтальная позиция плитки.</param>
		/// <param name="y">Вертикальная позиция плитки.</param>
		public XSprite2D AddText(global::MELMEREN.Baltie2D.Baltie2DTileDrawable tile, int x, int y)
		{
			lock (SyncRoot)
			{
				if (!(this.panel is global::MELMEREN.Baltie2D.Baltie2DPanel))
					return null;

				global::MELMEREN.Baltie2D.Baltie2DPanel owner = this.panel as global::MELMEREN.Baltie2D.Baltie2DPanel;
				Bitmap image;

				// A bank index of 0 or less draws an empty bitmap of field size, so the space is
				// still taken.
				if (tile.BankIndex > 0)
					image = owner.BaltieArea.TilesBank.GetTilesBitmap(tile.BankIndex);
				else
					image = new Bitmap(owner.BaltieArea.FieldWidth, owner.BaltieArea.FieldHeight);

				XSprite2D sprite = new XSprite2D(image);

				// Tile sprites take Y measured upward from the panel bottom, minus the tile
				// height, which is why the scroll code moves them in the opposite direction to
				// text.
				sprite.PointPosition = new Point(x, owner.Height - y - owner.BaltieArea.FieldHeight);
				this.Add(sprite);

				return sprite;
			}
		}

		/// <summary>
		/// Выводит плитку в текстовую область.
		/// </summary>
		/// <param name="tile">Выводимая плитка.</param>
		/// <param name="point">Точка размещения плитки.</param>
		public XSprite2D AddText(global::MELMEREN.Baltie2D.Baltie2DTileDrawable tile, Point point)
		{
			lock (SyncRoot)
			{
				return this.AddText(tile, point.X, point.Y);
			}
		}

		/// <summary>
		/// Возвращает или определяет шрифт по умолчанию, который был использован для добавления текста в текстовую
		/// область.
		/// </summary>
		public System.Drawing.Font DefaultFont
		{
			get
			{
				// With no font set, the shared static Tahoma default is returned.
				if (this.defaultFont == null)
					return DefaultFontFromB3;
				else
					return this.defaultFont;
			}
			set
			{
				lock (SyncRoot)
				{
					defaultFont = value;
					// The cached DirectX font is dropped and is rebuilt lazily from the new value
					// on next access.
					defaultFontDX = null;
				}
			}
		}

		/// <summary>
		/// Измеряет строку, основываясь на установленном по умолчанию шрифте.
		/// </summary>
		/// <param name="text">Строка для измерения.</param>
		/// <returns>Получает ширину и высоту строки.</returns>
		public Rectangle MeasureString([DefaultValue("")] object text)
		{
			return this.MeasureString(text, DefaultFont, DrawTextFormat.NoClip, this.DefaultColor);
		}

		/// <summary>
		/// Измеряет строку, основываясь на установленном по умолчанию шрифте.
		/// </summary>
		/// <param name="text">Строка для измерения.</param>
		/// <param name="format">Form object from format conditions.</param>
		/// <returns>Получает ширину и высоту строки</returns>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public Rectangle MeasureString([DefaultValue("")] object text, DrawTextFormat format)
		{
			return this.MeasureString(text, DefaultFont, format, Color.Black);
		}

		/// <summary>
		/// Измеряет строку, основываясь на установленном по умолчанию шрифте.
		/// </summary>
		/// <param name="text">Строка для измерения.</param>
		/// <param name="format">Form object from format conditions.</param>
		/// <param name="color">Shadowing for color of the string.</param>
		/// <returns>Получает ширину и высоту строки</returns>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public Rectangle MeasureString([DefaultValue("")] object text, DrawTextFormat format, Color color)
		{
			return this.MeasureString(text, DefaultFont, format, color);
		}

		/// <summary>
		/// Измеряет строку, основываясь на данном шрифте.
		/// </summary>
		/// <param name="text">Строка для измерения.</param>
		/// <param name="font">Шрифт, который определяет формат строки для текста.</param>
		/// <returns>Получает ширину и высоту строки</returns>
		public Rectangle MeasureString([DefaultValue("")] object text, System.Drawing.Font font)
		{
			return MeasureString(text, XSpace.CreateFont(font), DrawTextFormat.NoClip, DefaultColor);
		}

		/// <summary>
		/// Измеряет строку, основываясь на данном шрифте.
		/// </summary>
		/// <param name="text">Строка для измерения.</param>
		/// <param name="font">Шрифт, который определяет формат строки для текста.</param>
		/// <param name="format">Form object from format conditions.</param>
		/// <returns>Получает ширину и высоту строки</returns>
		public Rectangle MeasureString([DefaultValue("")] object text, System.Drawing.Font font, DrawTextFormat format)
		{
			return MeasureString(text, XSpace.CreateFont(font), format, Color.Black);
		}

		/// <summary>
		/// Измеряет строку, основываясь на данном шрифте.
		/// </summary>
		/// <param name="text">Строка для измерения.</param>
		/// <param name="font">Шрифт, который определяет формат строки для текста.</param>
		/// <param name="format">Form object from format conditions.</param>
		/// <param name="color">Shadowing for color of the string.</param>
		/// <returns>Получает ширину и высоту строки</returns>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public Rectangle MeasureString([DefaultValue("")] object text, System.Drawing.Font font, DrawTextFormat format, Color color)
		{
			return MeasureString(text, XSpace.CreateFont(font), format, color);
		}

		/// <summary>
		/// Измеряет строку, основываясь на данном шрифте.
		/// </summary>
		/// <param name="text">Строка для измерения.</param>
		/// <param name="font">Шрифт, который определяет формат строки для текста.</param>
		/// <param name="format">Form object from format conditions.</param>
		/// <param name="color">Shadowing for color of the string.</param>
		/// <returns>Получает ширину и высоту строки</returns>
		internal static Rectangle MeasureString([DefaultValue("")] object text, Font font, DrawTextFormat format, Color color)
		{
			if (font == null)
				throw new ArgumentNullException("font");

			// MeasureString locks on the font object itself because it is static and has no
			// instance lock; concurrent measures with the same font are serialised.
			lock (font)
			{
				// A disposed font, a released COM pointer or a disposed text context gives an
				// empty rectangle instead of an exception, for example while the device is being
				// reset.
				if (font.Disposed || font.UnmanagedComPointer == IntPtr.Zero || XSpace.DefaultScreen.TextContext.Disposed)
					return Rectangle.Empty;

				if (text != null)
				{
					// In multi-line mode each line is measured separately: width is the widest
					// line and height is the sum of line heights.
					if ((format & DrawTextFormat.SingleLine) != DrawTextFormat.SingleLine)
					{
						int measurableWidth = 0;
						int measurableHeight = 0;

						if (text != null)
							text = text.ToString().Replace("\0", string.Empty);

						foreach (string line in XStringUtility.SplitToLines(text.ToString()))
						{
							string measurableLine = line;
							bool emptyLine = false;

							// An empty line is measured as "a" so it still adds one line height,
							// but it is kept out of the width.
							if (measurableLine.Length == 0)
							{
								measurableLine = "a";
								emptyLine = true;
							}

							Rectangle lineRec = font.MeasureString(XSpace.DefaultScreen.TextContext,
								measurableLine, format, color);

							// Trailing spaces are added back by hand because the measured width
							// leaves them out. One space's width is width(" a") minus width("a").
							// Example: 10 and 6 give 4 per space, so three trailing spaces add 12.
							if (measurableLine.Length > 0)
							{
								// возьмите последние интервалы (пробелы в конце строки)
								// рассчитайте их ширину и добавьте к абсолютной ширине строки
								int spacesCount = 0;
								int i = measurableLine.Length - 1;

								for (; i >= 0; i--)
								{
									if (measurableLine[i] != ' ')
										break;
								}

								spacesCount += measurableLine.Length - i - 1;

								if (spacesCount != 0)
								{
									lineRec.Width += spacesCount *
										(font.MeasureString(XSpace.DefaultScreen.TextContext, " a",
											format, color).Width -
											font.MeasureString(XSpace.DefaultScreen.TextContext, "a",
												format, color).Width);
								}
							}

							if (measurableWidth < lineRec.Width && !emptyLine)
								measurableWidth = lineRec.Width;

							measurableHeight += lineRec.Height;
						}

						return new Rectangle(0, 0, measurableWidth, measurableHeight);
					}
					else
					{
						// Single-line mode passes the whole string to DirectX, including any
						// trailing spaces or null characters.
						return font.MeasureString(XSpace.DefaultScreen.TextContext, text.ToString(),
							format, color);
					}
				}
				else
				{
					return Rectangle.Empty;
				}
			}
		}

		/// <summary>
		/// Сбрасывает позицию текста для последующего ввода.
		/// </summary>
		public void ResetTextPosition()
		{
			this.TextPosition = DefaultTextPosition;
			maxLineHeight = 0;
		}

		/// <summary>
		/// Возвращает элемент по указанному индексу в текущей коллекции объектов типа
		/// <paramref name="XText2D" />.
		/// </summary>
		public XText2D this[int index]
		{
			get
			{
				// Tile sprites share the collection with text, so callers must expect null.
				if (this.Sprites[index] is XText2D)
					return (XText2D)this.Sprites[index];
				else
					return null;
			}
		}

		/// <summary>
		/// Возвращает или определяет следующую позицию текста.
		/// </summary>
		[Category("Behavior")]
		public Point TextPosition
		{
			get
			{
				lock (SyncRoot)
					return textPos;
			}
			set
			{
				lock (SyncRoot)
				{
					textPos = value;
					// Any explicit cursor move also forgets the tallest height on the current
					// line.
					maxLineHeight = 0;
				}
			}
		}

		/// <summary>
		/// Устанавливает следующую позицию текста.
		/// </summary>
		public void SetTextPosition(Point position)
		{
			TextPosition = position;
		}

		/// <summary>
		/// Устанавливает следующую позицию текста.
		/// </summary>
		public void SetTextPosition(int x, int y)
		{
			TextPosition = new Point(x, y);
		}

		/// <summary>
		/// Определяет или возвращает размер текстовой области.
		/// </summary>
		[Category("Behavior")]
		public Size TextAreaSize
		{
			get
			{
				return this.textAreaSize;
			}
			set
			{
				// The change handler runs before the field is stored, so it receives the old size.
				// Non-positive sizes, such as that of a minimized window, are ignored.
				if (value.Width > 0 && value.Height > 0)
				{
					this.OnTextAreaSizeChanged(this.textAreaSize, value);
					this.textAreaSize = value;
				}
			}
		}

		public Size DefaultSize
		{
			get
			{
				return this.defaultSize;
			}
			set
			{
				// Non-positive sizes are ignored, so defaultSize is never zero once set. It stays
				// Empty until first set, however, and the scaled AddText would then divide by
				// zero.
				if (value.Width > 0 && value.Height > 0)
					this.defaultSize = value;
			}
		}

		[Category("Behavior")]
		[DefaultValue(false)]
		public bool ResizeTextsOnSizeChanged
		{
			get
			{
				return this.resizeTextsOnSizeChanged;
			}
			set
			{
				this.resizeTextsOnSizeChanged = value;
			}
		}

		private void OnTextAreaSizeChanged(Size oldSize, Size newSize)
		{
			// The first size assigned becomes the reference size used to scale text added later.
			if (this.defaultSize == Size.Empty)
				this.defaultSize = newSize;

			// Existing sprites are rescaled only when there was a previous positive size, so the
			// first assignment never scales.
			if (this.ResizeTextsOnSizeChanged && this.Sprites != null &&
				oldSize.Width > 0 && oldSize.Height > 0)
			{
				float sizeRatioX;
				float sizeRatioY;

				// Float division by a positive integer does not throw, so this catch does not
				// return in practice.
				try
				{
					sizeRatioX = newSize.Width / (float)oldSize.Width;
					sizeRatioY = newSize.Height / (float)oldSize.Height;
				}
				catch (Exception)
				{
					return;
				}

				XText2D t;

				foreach (XSprite s in this.Sprites)
				{
					// Positions are scaled per axis and truncated to whole pixels, so repeated
					// resizes can drift by a pixel.
					s.PointPosition = new Point((int)(s.PointPosition.X * sizeRatioX),
						(int)(s.PointPosition.Y * sizeRatioY));

					if (s is XText2D)
					{
						t = s as XText2D;
						// Text is rescaled by its font size using the vertical ratio only; other
						// sprites are rescaled by their Scale vector on both axes, with Z
						// unchanged.
						t.Font = new System.Drawing.Font(t.Font.FontFamily, t.Font.Size * sizeRatioY,
							t.Font.Style, t.Font.Unit, t.Font.GdiCharSet, t.Font.GdiVerticalFont);
					}
					else
					{
						s.Scale = new Vector3(s.Scale.X * sizeRatioX, s.Scale.Y * sizeRatioY, s.Scale.Z);
					}
				}
			}
		}

		/// <summary>
		/// Возвращает ссылку на объект типа «Font», содержащий шрифт по умолчанию, который
		/// используется для добавления текста в текстовую область. Объект создаётся заново после изменения <paramref
		/// name="DefaultFont" />.
		/// </summary>
		public Font DefaultDXFont
		{
			get
			{
				lock (SyncRoot)
				{
					// The DirectX font is created on first use and cached until DefaultFont
					// changes.
					if (this.defaultFontDX == null)
						this.defaultFontDX = XSpace.CreateFont(this.DefaultFont);

					return defaultFontDX;
				}
			}
		}

		/// <summary>
		/// Возвращает или определяет цвет текста по умолчанию.
		/// </summary>
		public Color DefaultColor
		{
			get
			{
				return defaultColor;
			}
			set
			{
				lock (SyncRoot)
					defaultColor = value;
			}
		}

		/// <summary>
		/// Возвращает или определяет цвет рамки текста по умолчанию.
		/// </summary>
		public Color DefaultBackColor
		{
			get
			{
				return defaultBackColor;
			}
			set
			{
				lock (SyncRoot)
					defaultBackColor = value;
			}
		}

		/// <summary>
		/// Удаляет текстовую область.
		/// </summary>
		public new void Clear()
		{
			// Clearing the sprites also returns the cursor to the origin and forgets the line
			// height, so the next text starts at the top left.
			base.Clear();
			textPos = DefaultTextPosition;
			maxLineHeight = 0;
		}
	}
}
