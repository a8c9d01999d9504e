/*
 * Represents a script statement that stores the value of an expression in a named variable. When
 * the statement is inserted, ComponentInserted picks a default target from the candidate variable
 * scopes. At run time, run looks up the Variable in the pool, parses the expression text and
 * checks the assignment type before it evaluates and stores the value. Import and Export map the
 * two strings to and from a ProgramInstruction, using the names in TransportKeywords.
 * VariableCandidatePool only sees real scopes after the host has set the defined-pool callback on
 * the component.
 */
using System;
using System.Xml.Serialization;
using Agilent.B1500.DataModels;
using Agilent.B1500.Scripting;
using Agilent.B1500.Scripting.ServiceInterface;
using Agilent.B1500.Scripting.Program.ServiceInterface;
using Agilent.B1500.Transport;

namespace Agilent.B1500.Scripting.Program {
	public class AssignLine : LineComponent, IAssignLine {

		/// <summary>
		/// Target variable label, stored as plain text and resolved against the run pool only when
		/// the statement executes.
		/// </summary>
		string variable;
		/// <summary>
		/// Expression source text, kept unparsed and parsed on every run, so a malformed expression
		/// only fails at execution time.
		/// </summary>
		string expression;

		// LOGIC : \nを含む変数名を指定しようとしても例外が発生しない。かつ、それを保持したAssignLineはディスクにセーブできない。
		// MILE  : IFやWHILE同様、コメント行として出力されてしまうことで受け入れます（ver5.2.5obまで）。
		public AssignLine() {
			this.variable = string.Empty;
			this.expression = "0";
		}
		/// <summary>
		/// Copies both strings; the base copy constructor carries only the provider keyword and
		/// comment-out flag, so the clone starts unlinked from any tree.
		/// </summary>
		protected AssignLine( AssignLine source ) : base( source ) { 
			this.variable = source.variable;
			this.expression = source.expression;
		}
		public override object Clone() {
			return new AssignLine( this );
		}

		/// <summary>
		/// Only fills in a target when none is set, so copied or imported statements keep their
		/// variable.
		/// </summary>
		public override void ComponentInserted() {
			base.ComponentInserted();

			//
			// 挿入時にVariable候補があれば、先頭の変数を代入先として指定する
			//
			if ( this.variable == string.Empty ) {
				IIdentifiableScriptObjectPool pool = this.VariableCandidatePool;
				// Walks from the innermost scope outward through Parent and takes item 0 of the
				// first non-empty scope; the loop ends when Parent is null.
				while ( pool != null ) {
					if ( pool.Count > 0 ) {
						this.variable = pool[ 0 ].Label;
						return;
					}
					//まさかとは思うけど・・・無限ループに陥らないよう一応
					pool = pool.Parent;
				}
				// Fallback label used when no scope in the chain holds any variable.
				variable = "_VAR";
			}
		}

		public override LineInfo[] GetLineInfo() {
			// Produces a single display line; the indent, breakpoint marker and comment-out state
			// come from the base class helpers.
			string txt = string.Format( ProgramComponentStatements.AssignStatement, this.variable, this.expression );
			return new LineInfo[]{ new LineInfo( txt, this.GetIndentToDisplay(), this.IsBreakPointVisible(), this.IsCommentOut() ) };
		}

		public override bool IsVisible() {
			return true;
		}

		/// <summary>
		/// Order matters: the type check with TryAssign runs before DoTypedEvaluation, so an
		/// incompatible result type is rejected before the expression is evaluated or the variable
		/// changes.
		/// </summary>
		protected override void run( IdentifiableScriptObjectPool pool ) {
			IdentifiableScriptObjectPool variables = pool.QueryObjectsByIDType( typeof( Variable ) );

			Variable var = (Variable)variables.QueryObject( variable );
			if ( var == null ) {
				// An unknown target is reported before the expression is parsed.
				throw new UndefinedSymbolException( variable );
			}

			ExpressionParser expp = new ExpressionParser();

			//evaluationTypeの問い合わせで親スコープから未定義シンボルの例外が起こるかも。
			Expression exp = expp.Parse( this.expression, pool );

			try{
				var.TryAssign( exp.GetTypedEvaluationType() );
			}
			catch ( Exception ){
				// Any exception from TryAssign is replaced by AssignTypeMismatchException, and the
				// original exception is not kept as an inner exception.
				throw new AssignTypeMismatchException();
			}

			ScriptDataType t = exp.DoTypedEvaluation();
			var.Assign( t );
		}

		public string Variable {
			get { 
				return this.variable;
			}
			set {
				//画面上にシステム定義型の識別子が書かれたとき用のバリデーション
				//systemDefinedIDは常にOK
				try {
					// A value is stored only if it passes the system-defined label check; the
					// user-defined check in the catch only decides which exception leaves the
					// setter.
					IdentifiableScriptObject.AssertLabelAsSystemDefinedObject( value );
					this.variable = value;
				}
				//ユーザ型のみがFormat OKの場合はそのユーザFormat専用のException、
				//システム定義型とのFormatがかぶっている場合にはこの汎用Exceptionがinvokeしてくる。
				//なお、この場合ユーザFormat専用ExceptionがcatchするExceptionの抽象的な基底クラスである。
				//catchするExceptionをこのままにするのなら、ユーザ識別子専用のExceptionは必要かということになるが、
				//将来にそなえて作っておく。変なふうに使った時は環境的な実行エラーになるはずである。
				catch ( InvalidLabelAsSystemDefinedObjectException ) {
					IdentifiableScriptObject.AssertLabelAsUserDefinedObject( value );
					// Reached only when the user-defined check passes, so the caller receives the
					// original system-label exception.
					throw;
				}
			}
		}
		public string Expression {
			get { 
				return this.expression;
			}
			set {
				//ExpressionParserという特殊クラスだし、読み込みに対してパース処理が重い・順序制限の関係が難しい・用途がリアルタイムアサインに限られているので
				//ここでパースするのは現状避けた。2008.8.19
				this.expression = value;
			}
		}
		[ XmlIgnore ]
		public IIdentifiableScriptObjectPool VariableCandidatePool {
			get {
				if ( this.getDefinedScriptObjectPoolCallBack != null ) {
					IIdentifiableScriptObjectPool tmp = this.getDefinedScriptObjectPoolCallBack( this );
					return tmp.QueryObjectsByIDType( typeof( Variable ) );
				}
				else {
					return new IdentifiableScriptObjectPool();
				}
			}
			
		}

		public override string ComponentType {
			get { 
				return TransportKeywords.Type;
			}
		}
		public override void Import( ProgramInstruction data ) {
			// Unrecognised parameter names are ignored, and a missing parameter leaves the
			// constructor default in place.
			this.CommentOut = data.CommentOut;
			foreach ( Parameter p in data.Properties ) {
				if ( p.Name == TransportKeywords.Variable ) {
					p.GetValue( ref this.variable );
				}
				else if ( p.Name == TransportKeywords.Expression ) {
					p.GetValue( ref this.expression );
				}
			}
		}
		public override ProgramInstruction Export() {
			ProgramInstruction ret = new ProgramInstruction( this.ComponentType );
			ret.CommentOut = this.CommentOut;
			// Writes both values at index 0 under the same names that Import matches on.
			ret.AddProperty( TransportKeywords.Variable, 0, this.variable );
			ret.AddProperty( TransportKeywords.Expression, 0, this.expression );
			
			return ret;
		}

		#region TransportKeywords
		/// <summary>
		/// Names used in the transport data; Import and Export both read these properties, so
		/// changing a value makes saved statements unreadable.
		/// </summary>
		internal class TransportKeywords {
			const string type =  "AssignLine";
			const string variable = "Variable";
			const string expression = "Expression";

			public static string Type { get { return TransportKeywords.type; } }
			public static string Variable { get { return TransportKeywords.variable; } }
			public static string Expression { get { return TransportKeywords.expression; } }
		}
		#endregion

	}
}
