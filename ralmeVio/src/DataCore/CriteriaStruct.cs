namespace ralmeVio.DataCore
{
    /// <summary>
    /// One entry of the criteria dictionary (CriteriaStruct.xml): the search control (AspControl), the name of its
    /// value in the query string (QSValue), the field it searches (DBObject) and how (Operand). A default value
    /// stands for "no entry".
    /// </summary>
    public struct CriteriaStruct
    {
        public string AspControl { get; set; }

        public string QSValue { get; set; }

        public string DBObject { get; set; }

        public Operand Operand { get; set; }

        /// <summary>
        /// Set where a caller put another field in place of the dictionary's.
        /// </summary>
        public bool IsChanged { get; set; }
    }
}
