/*
 * Declares what an executable plugin component provides on top of IPlugin, IFunctionModule and
 * ICloneable: running against a script object pool, aborting, taking the external-pool callback,
 * and importing or exporting PluginData.
 */
using System;

using Agilent.B1500.Library.ServiceInterface;
using Agilent.B1500.Nls;
using Agilent.B1500.Transport;
using Agilent.B1500.Scripting.Program.ServiceInterface;

namespace Agilent.B1500.Scripting.Program
{
    /// <summary>
    /// 実行可能な各プラグインコンポーネントの機能を定義するインターフェースです。
    /// </summary>
    public interface IPluginExecutable : IPlugin, IFunctionModule, ICloneable
    {
        void Run(IdentifiableScriptObjectPool pool);
        void Abort();
        void SetGetExternalScriptObjectPoolCallBack(GetExternalScriptObjectPoolCallBack callback);
        void Import(PluginData data);
        PluginData Export();
    }
}
