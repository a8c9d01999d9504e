namespace Agilent.B1500.Scripting.Program
{
    /// <summary>
    /// ブロック実行の状態
    /// </summary>
    public enum BlockStatus
    {
        /// <summary>通常実行</summary>
        Normal = 0,
        /// <summary>break/continue ステートメント</summary>
        ForcedToEnd,
        /// <summary>Tryブロックでエラー発生</summary>
        ErrorPropagating,
        /// <summary>Onerrorブロック実行完了</summary>
        ErrorHandled
    }
}
