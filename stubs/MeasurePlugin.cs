// Stand-in for a host's measurement plug-in and its provider: a plain plug-in statement that adds 1
// to the numeric variable it names. Not a real measurement; written from the callers in PluginSocket
// and PluginSocketProvider.
using System;
using System.Drawing;
using Agilent.B1500.InterOpModels;
using Agilent.B1500.Library;
using Agilent.B1500.Transport;
using Agilent.B1500.Scripting.Program.ServiceInterface;

namespace Agilent.B1500.Scripting.Program.Stubs
{
	/// <summary>
	/// MEASURE NAME: each run adds 1 to the numeric variable NAME.
	/// </summary>
	public class MeasurePlugin : FunctionModule, IPluginExecutable
	{
		private const string variableKeyword = "Variable";
		private string variableName = string.Empty;
		private volatile bool aborted;

		/// <summary>
		/// The variable the plug-in counts in; its setting.
		/// </summary>
		public string VariableName
		{
			get { return variableName; }
			set { variableName = value; }
		}

		public string GetLineString()
		{
			return "MEASURE " + variableName;
		}

		public void Run(IdentifiableScriptObjectPool pool)
		{
			if (aborted)
			{
				aborted = false;
				throw new PluginAbortedException();
			}
			Variable var = pool.QueryObjectsByIDType(typeof(Variable)).QueryObject(variableName) as Variable;
			if (var == null || !(var.TypedValue is NumericType))
			{
				throw new PluginAbendException(new UndefinedSymbolException(variableName));
			}
			var.TypedValue = ((NumericType)var.TypedValue).Add(new NumericType(1.0));
		}

		public void Abort()
		{
			aborted = true;
		}

		/// <summary>
		/// Takes the scope of the program; a plug-in without a variable name takes the first variable there.
		/// </summary>
		public void SetGetExternalScriptObjectPoolCallBack(GetExternalScriptObjectPoolCallBack callback)
		{
			IdentifiableScriptObjectPool scope = callback();
			if (variableName == string.Empty && scope != null)
			{
				IdentifiableScriptObjectPool variables = scope.QueryObjectsByIDType(typeof(Variable));
				if (variables.Count > 0)
				{
					variableName = variables[0].Label;
				}
			}
		}

		public void Import(PluginData data)
		{
			foreach (Parameter p in data.Properties)
			{
				if (p.Name == variableKeyword)
				{
					p.GetValue(ref variableName);
				}
			}
		}

		public PluginData Export()
		{
			PluginData data = new PluginData();
			data.AddProperty(variableKeyword, 0, variableName);
			return data;
		}

		public object Clone()
		{
			MeasurePlugin copy = new MeasurePlugin();
			copy.variableName = variableName;
			return copy;
		}
	}

	/// <summary>
	/// Creates MEASURE plug-ins.
	/// </summary>
	public class MeasurePluginProvider : IPluginProvider
	{
		private static readonly Image icon = new Bitmap(1, 1);

		public string Name
		{
			get { return "MEASURE"; }
		}

		public RasterImageBearer Icon
		{
			get { return new RasterImageBearer(icon); }
		}

		public IPlugin CreatePlugin()
		{
			return new MeasurePlugin();
		}

		public bool IsPluginProvider(IPlugin plugin)
		{
			return plugin is MeasurePlugin;
		}
	}
}
