/*
 * Carries one query condition: the operator linking it to the previous condition, the property
 * name, its value and the comparison operator, all set by the internal constructor and writable
 * afterwards.
 */
namespace ZenbeFen.DtmManager.Infrastructure.DataBase
{
    class QueryParameter
    {
        internal QueryParameter(string linkingOperator, string propertyName, object propertyValue, string queryOperator)
        {
            LinkingOperator = linkingOperator;
            PropertyName = propertyName;
            PropertyValue = propertyValue;
            QueryOperator = queryOperator;
        }

        public string LinkingOperator { get; set; }
        public string PropertyName { get; set; }
        public object PropertyValue { get; set; }
        public string QueryOperator { get; set; }
    }
}
