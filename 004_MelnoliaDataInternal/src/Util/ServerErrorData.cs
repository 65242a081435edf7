/*
 * Parses a server error message into a lookup by field code, where each field is a one-character
 * code followed by text and ended by a NUL character. The getters return each field: null when a
 * text field is absent, and 0 when a numeric field is missing or unparsable. toString builds a
 * multi-line report whose detail grows with the LogLevel given to the constructor. buildException
 * wraps the instance in a ServerException, which takes its SQLSTATE, report text and error code
 * from here.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using Melnolia.Data.Properties;
using Melnolia.Data.Internal.DotNetDSI;

namespace Melnolia.Data.Internal.Util
{
	internal class ServerErrorData
	{
		private const char SEVERITY = 'S';
		private const char MESSAGE = 'M';
		private const char DETAIL = 'D';
		private const char HINT = 'H';
		private const char POSITION = 'P';
		private const char WHERE = 'W';
		private const char FILE = 'F';
		private const char LINE = 'L';
		private const char ROUTINE = 'R';
		private const char SQLSTATE = 'C';
		private const char INTERNAL_POSITION = 'p';
		private const char INTERNAL_QUERY = 'q';
		private const char ERROR_CODE = 'V';

		/// <summary>
		/// Ordinal form of the LogLevel, from None as 0 up to Trace as 6, with -1 for any other
		/// value; toString compares it against thresholds.
		/// </summary>
		private readonly int m_verbosity;
		/// <summary>
		/// Maps each field code to its text; if a code appears more than once in the input, its
		/// last value is kept.
		/// </summary>
		private readonly Dictionary<char, string> m_mesgParts = new Dictionary<char, string>();

		public ServerErrorData(string p_serverError, LogLevel verbosity)
		{
			switch (verbosity)
			{
				case LogLevel.None:
					m_verbosity = 0;
					break;
				case LogLevel.Fatal:
					m_verbosity = 1;
					break;
				case LogLevel.Error:
					m_verbosity = 2;
					break;
				case LogLevel.Warning:
					m_verbosity = 3;
					break;
				case LogLevel.Info:
					m_verbosity = 4;
					break;
				case LogLevel.Debug:
					m_verbosity = 5;
					break;
				case LogLevel.Trace:
					m_verbosity = 6;
					break;
				default:
					m_verbosity = -1;
					break;
			}
			// Example: "SERROR\0MBad\0" gives S="ERROR" (text starts at 1 and stops at the NUL at
			// 6) and M="Bad". The loop's own increment steps past each terminating NUL, and stray
			// NULs between fields are skipped. A final field with no terminator runs to the end of
			// the string.
			for (int index = 0; index < p_serverError.Length; index++)
			{
				char character = p_serverError[index];
				if (character == 0)
				{
					continue;
				}

				// Moves from the code character to the first character of its text. A code that is
				// the last character gets an empty text.
				index++; // skip ahead

				int start = index;
				while (index < p_serverError.Length && p_serverError[index] != 0)
				{
					index++;
				}

				m_mesgParts[character] = p_serverError.Substring(start, index - start);
			}
		}

		public ServerException buildException()
		{
			return new ServerException(this);
		}

		public string getSQLState()
		{
			if (!m_mesgParts.ContainsKey(SQLSTATE))
			{
				return null;
			}
			return m_mesgParts[SQLSTATE];
		}

		public string getMessage()
		{
			string mesg = m_mesgParts.ContainsKey(MESSAGE) ? m_mesgParts[MESSAGE] : null;
			string hint = getHint();
			// The hint is added on a new line only when both the message and the hint are
			// non-empty. Otherwise the bare message is returned, possibly null.
			if (!string.IsNullOrEmpty(mesg) && !string.IsNullOrEmpty(hint))
			{
				return mesg + "\n Hint: " + hint;
			}
			return mesg;
		}

		public string getSeverity()
		{
			if (!m_mesgParts.ContainsKey(SEVERITY))
			{
				return null;
			}
			return m_mesgParts[SEVERITY];
		}

		public string getDetail()
		{
			if (!m_mesgParts.ContainsKey(DETAIL))
			{
				return null;
			}
			return m_mesgParts[DETAIL];
		}

		public string getHint()
		{
			if (!m_mesgParts.ContainsKey(HINT))
			{
				return null;
			}
			return m_mesgParts[HINT];
		}

		public int getErrorCode()
		{
			return getIntegerPart(ERROR_CODE);
		}

		public int getPosition()
		{
			return getIntegerPart(POSITION);
		}

		public string getWhere()
		{
			if (!m_mesgParts.ContainsKey(WHERE))
			{
				return null;
			}
			return m_mesgParts[WHERE];
		}

		public string getFile()
		{
			if (!m_mesgParts.ContainsKey(FILE))
			{
				return null;
			}
			return m_mesgParts[FILE];
		}

		public int getLine()
		{
			return getIntegerPart(LINE);
		}

		public string getRoutine()
		{
			if (!m_mesgParts.ContainsKey(ROUTINE))
			{
				return null;
			}
			return m_mesgParts[ROUTINE];
		}

		public string getInternalQuery()
		{
			if (!m_mesgParts.ContainsKey(INTERNAL_QUERY))
			{
				return null;
			}
			return m_mesgParts[INTERNAL_QUERY];
		}

		public int getInternalPosition()
		{
			return getIntegerPart(INTERNAL_POSITION);
		}

		private int getIntegerPart(char c)
		{
			// Absent and unparsable fields both yield 0, because TryParse sets part to 0 on
			// failure; callers cannot tell 0 from a missing field.
			int part = 0;
			if (m_mesgParts.ContainsKey(c))
			{
				int.TryParse(m_mesgParts[c], out part);
			}

			return part;
		}


		public bool IsCancel
		{
			get
			{
				String state = getSQLState();
				// Compares the SQLSTATE field with a fixed five-character code; a missing field
				// gives false.
				return state != null && state == "57014";
			}
		}

		public bool IsParsingError
		{
			get
			{
				String state = getSQLState();
				return state != null && state == "42601";
			}
		}

		/// <summary>
		/// Severity and message come first, followed by detail. Each later part sits on its own
		/// indented line, with its label taken from a resource format string.
		/// </summary>
		public string toString()
		{
			var mesg = new StringBuilder();

			if (m_mesgParts.ContainsKey(SEVERITY))
			{
				mesg.Append(m_mesgParts[SEVERITY]).Append(": ");
			}

			if (m_mesgParts.ContainsKey(MESSAGE))
			{
				mesg.Append(m_mesgParts[MESSAGE]);
			}

			if (m_mesgParts.ContainsKey(DETAIL))
			{
				mesg.Append("\n  ")
						.Append(
								string.Format(Resources.ERROR_DATA_DETAIL,
										m_mesgParts[DETAIL]));
			}

			// Hint, position and where appear from Fatal upward (verbosity 1 or more); None and
			// unrecognized levels omit them.
			if (m_verbosity > 0)
			{
				if (m_mesgParts.ContainsKey(HINT))
				{
					mesg.Append("\n  ")
							.Append(
									string.Format(Resources.ERROR_DATA_HINT,
											m_mesgParts[HINT]));
				}

				if (m_mesgParts.ContainsKey(POSITION))
				{
					mesg.Append("\n  ")
							.Append(
									string.Format(Resources.ERROR_DATA_POSITION,
											m_mesgParts[POSITION]));
				}

				if (m_mesgParts.ContainsKey(WHERE))
				{
					mesg.Append("\n  ")
							.Append(
									string.Format(Resources.ERROR_DATA_WHERE,
											m_mesgParts[WHERE]));
				}
			}

			// Internal query, internal position, location and SQLSTATE appear only from Warning
			// upward (verbosity 3 to 6).
			if (m_verbosity > 2)
			{
				if (m_mesgParts.ContainsKey(INTERNAL_QUERY))
				{
					mesg.Append("\n  ")
							.Append(
									string.Format(
											Resources.ERROR_DATA_INTERNAL_QUERY,
											m_mesgParts[INTERNAL_QUERY]));
				}

				if (m_mesgParts.ContainsKey(INTERNAL_POSITION))
				{
					mesg.Append("\n  ")
							.Append(
									string.Format(
											Resources.ERROR_DATA_INTERNAL_POSITION,
											m_mesgParts[INTERNAL_POSITION]));
				}

				String file = m_mesgParts.ContainsKey(FILE) ? m_mesgParts[FILE] : null;
				String line = m_mesgParts.ContainsKey(LINE) ? m_mesgParts[LINE] : null;
				String routine = m_mesgParts.ContainsKey(ROUTINE) ? m_mesgParts[ROUTINE] : null;
				// The location line is written when at least one of file, line or routine exists,
				// and missing ones are passed as null. The format receives them in the order file,
				// routine, line.
				if (file != null || line != null || routine != null)
				{
					mesg.Append("\n  ").Append(
							string.Format(Resources.ERROR_DATA_LOCATION,
									file, routine,	line));

				}

				if (m_mesgParts.ContainsKey(SQLSTATE))
				{
					mesg.Append("\n  ")
							.Append(
									string.Format(Resources.ERROR_DATA_SQLSTATE,
											m_mesgParts[SQLSTATE]));
				}
			}
			return mesg.ToString();
		}
	}
}
