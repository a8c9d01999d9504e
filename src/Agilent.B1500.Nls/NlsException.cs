using System;

namespace Agilent.B1500.Nls
{
	/// <summary>
	/// A message shown to the user: its id and its text.
	/// </summary>
	[Serializable]
	public class NlsMessage
	{
		private readonly int id;
		private readonly string text;

		public NlsMessage(int id, string text)
		{
			this.id = id;
			this.text = text;
		}

		/// <summary>
		/// The message id; a run writes it into @ERROR.
		/// </summary>
		public int Id
		{
			get { return id; }
		}

		public string Text
		{
			get { return text; }
		}
	}

	/// <summary>
	/// Base class of the exceptions that carry an <see cref="NlsMessage"/>.
	/// </summary>
	[Serializable]
	public class NlsException : Exception
	{
		private readonly NlsMessage nlsMessage;

		public NlsException(NlsMessage message) : this(message, null)
		{
		}

		public NlsException(NlsMessage message, Exception innerException) : base(message.Text, innerException)
		{
			this.nlsMessage = message;
		}

		public NlsMessage NlsMessage
		{
			get { return nlsMessage; }
		}
	}
}
