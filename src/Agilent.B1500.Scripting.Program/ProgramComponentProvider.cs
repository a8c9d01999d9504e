/*
 * Serves as the abstract base for objects that create one kind of program component and describe
 * it with a name, icon and menu order. Each provider is identified by a keyword built from a
 * prefix and its name, joined by a colon. Any backslash or colon inside either part is escaped, so
 * the keyword can be split apart again. Equality and hashing use the keyword, while sorting uses
 * Order, so two different providers can share a sort position.
 */
using System;
using System.Drawing;
using System.Resources;
using System.Text.RegularExpressions;
using Agilent.B1500.InterOpModels;
using Agilent.B1500.Scripting.Program.ServiceInterface;

namespace Agilent.B1500.Scripting.Program {
	public abstract class ProgramComponentProvider : MarshalByRefObject, IProgramComponentProvider, IComparable {

		private string keywordPrefix;
		private int order;

		public abstract string Name{ get; }
		public abstract RasterImageBearer Icon{ get; }

		public abstract IProgramComponent CreateProgramComponent();
		public abstract bool IsProgramComponentProvider( IProgramComponent component );

		public ProgramComponentProvider( int initOrder ) {
			keywordPrefix = string.Empty;
			order = initOrder;
		}

		public string KeywordPrefix {
			get{ 
				return this.keywordPrefix;
			}
			set{
				this.keywordPrefix = value;
			}
		}
		public virtual string Keyword {
			get{ 
				// Example: prefix "a:b" and name "c" give the keyword a\:b:c.
				return CombineProviderKeyword( KeywordPrefix, Name );
			}
		}
		public int Order {
			get{ 
				return this.order;
			}
			set{
				this.order = value;
			}
		}

		public int CompareTo( object obj ) {
			if ( !( obj is ProgramComponentProvider ) ) {
				throw new ArgumentException( "not same object." );
			}
			ProgramComponentProvider opponent = (ProgramComponentProvider) obj;
			// Compares by Order only; any non-provider argument throws ArgumentException.
			return this.Order.CompareTo( opponent.Order );
		}
		public override bool Equals( object obj ) {
			if ( !( obj is ProgramComponentProvider ) ) {
				return false;
			}
			ProgramComponentProvider opponent = (ProgramComponentProvider) obj;
			// Providers are equal when their keywords match, whatever their Order.
			return this.Keyword == opponent.Keyword;
		}
		public override int GetHashCode() {
			return this.Keyword.GetHashCode();
		}

		public static string GetKeywordPrefix( string keyword ) {
			// Splits at a colon preceded by zero or an even number of backslashes, so the last
			// element is the text after the last unescaped colon; \A lets ":X" match at the start.
			// Example: a\:b:c gives body c, the Remove call drops ":c" and leaves a\:b, and
			// unescaping gives a:b.
			string[] tmp = Regex.Split( keyword, @"(\A|[^\\])(\\\\)*:" );
			string body = tmp[ tmp.Length - 1 ];
			string prefix = keyword.Remove( keyword.Length - body.Length - 1, body.Length + 1 );
			prefix = Regex.Replace( prefix, @"\\:", @":" );
			prefix = Regex.Replace( prefix, @"\\\\", @"\" );
			return prefix;
		}
		public static string GetKeywordBody( string keyword ) {
			// Same split as GetKeywordPrefix, then unescapes the part after the last unescaped
			// colon.
			string[] tmp = Regex.Split( keyword, @"(\A|[^\\])(\\\\)*:" );
			string body = tmp[ tmp.Length - 1 ];
			body = Regex.Replace( body, @"\\:", @":" );
			body = Regex.Replace( body, @"\\\\", @"\" );
			return body;
		}
		public static string CombineProviderKeyword( string prefix, string body ) {
			// In .NET replacement strings a backslash is literal, so each backslash is doubled
			// first and each colon then becomes \: ; the one colon added between the parts stays
			// unescaped.
			prefix = Regex.Replace( prefix, @"\\", @"\\" );
			prefix = Regex.Replace( prefix, @":", @"\:" );
			body = Regex.Replace( body, @"\\", @"\\" );
			body = Regex.Replace( body, @":", @"\:" );
			return prefix + ":" + body;
		}
	}
}
