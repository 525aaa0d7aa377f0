namespace zenlezo
{
    //印刷種類の列挙型
    public enum PRINT_TYPE {
        /// <summary>
        /// Values are implicit, counting from 0 in declaration order, so reordering changes them.
        /// </summary>
        SOUBA,              //相場
        CHART,              //チャート
        LITERAL,
    }

}
