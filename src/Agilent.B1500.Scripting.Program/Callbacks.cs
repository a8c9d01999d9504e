using Agilent.B1500.Scripting;

namespace Agilent.B1500.Scripting.Program
{
    /// <summary>
    /// 変数の名前がユニークであることを確認するためのコールバック
    /// </summary>
    public delegate bool CheckNameUniquenessCallBack(string name);

    /// <summary>
    /// 外部のスクリプトオブジェクトプールを取得するためのコールバック
    /// </summary>
    public delegate IdentifiableScriptObjectPool GetExternalScriptObjectPoolCallBack();
}
