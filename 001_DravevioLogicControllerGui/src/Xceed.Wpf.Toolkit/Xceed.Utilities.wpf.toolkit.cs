/*
 * Three event argument types pass an item and/or its text to handlers that answer a lookup between
 * items and text. Each carries fixed inputs set in its constructor plus one public member (Text,
 * Item or SuggestItem) that a handler fills for the raiser to read.
 */
#region Using directives
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using Xceed.Wpf.Toolkit;
#endregion

namespace Xceed.Wpf.Toolkit
{
	#region QueryTextFromItemEventArgs

	public class QueryTextFromItemEventArgs : EventArgs
	{
		/// <summary>
		/// Item may be null; Text stays null until a handler assigns it.
		/// </summary>
		public QueryTextFromItemEventArgs(object item)
		{
			Item = item;
		}

		public object Item
		{
			get;
			private set;
		}

		public string Text
		{
			get;
			set;
		}
	}

	#endregion

	#region QueryItemFromTextEventArgs

	public class QueryItemFromTextEventArgs : EventArgs
	{
		public QueryItemFromTextEventArgs( string text )
		{
			// Null text is rejected here, so handlers never see a null Text.
			if( text == null )
				throw new ArgumentNullException( "text" );

			Text = text;
		}

		public object Item
		{
			get;
			set;
		}

		public string Text
		{
			get;
			private set;
		}
	}

	#endregion

  #region QuerySuggestItemForTextEventArgs

  public class QuerySuggestItemForTextEventArgs : EventArgs
  {
    public QuerySuggestItemForTextEventArgs(object item, string text)
    {
      if (text == null)
        throw new ArgumentNullException("text");

      this.Item = item;
      this.Text = text;
    }

    public object Item
    {
      get;
      private set;
    }

    public string Text
    {
      get;
      private set;
    }

    /// <summary>
    /// Nullable, so null can mean no handler answered, distinct from true or false.
    /// </summary>
    public bool? SuggestItem
    {
      get;
      set;
    }
  }

  #endregion //QuerySuggestItemForTextEventArgs
}
