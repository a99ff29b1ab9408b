using de.BrileTia.Core;
using System;
using System.Linq;
using System.Text;

namespace de.BrileTia.Data.SQL.Builder
{
    /// <summary>
    ///  <code>
    /// Field IN ( subquery )
    ///  
    /// e.g.: Field_Id IN( SELECT Id FROM TargetTable ) 
    ///  </code>
    /// </summary>
    public class InSubquery : IInBuilder,
                              IWhereBuilder,
                              ISubquery,
                              ICloneable<InSubquery>
    {
        #region Field
        public string Field { get; set; }
        #endregion

        #region HasValues
        public bool HasValues => false == string.IsNullOrWhiteSpace(Field);
        #endregion

        #region IsNot
        public bool IsNot { get; set; }
        #endregion

        #region NoItemsBehavior
        public InBuilderNoItemsBehavior NoItemsBehavior { get; set; }
        #endregion

        #region Select
        public ISelectBuilder Select { get; set; }
        #endregion

        #region Build()
        public void Build(StringBuilder builder, FormatInfos format, int indent)
        {
            // With no subquery and this behavior, writes a comparison of an empty string with a
            // message literal, which is never true, so the condition matches no rows instead of
            // emitting an empty IN.
            if (NoItemsBehavior == InBuilderNoItemsBehavior.Expression_1Eq2 && null == Select)
            {
                builder.Append("''=" + ("In Builder '" + this.Field + "' does not have any values!").ToSQLValueString(StringEscapeOptions.IncludeLeadingTrailingSingleQuote));
                return;
            }

            // Field is appended raw, not escaped or quoted, so it must already be a valid column
            // expression.
            builder.Append(this.Field);

            if (IsNot)
            {
                builder.Append(" NOT");
            }
            builder.Append(" IN (");

            ((IQueryBuilder)Select).Build(builder, format, indent + 2);

            builder.Append(")");
        }
        #endregion

        #region Clone
        public InSubquery Clone()
        {
            return new InSubquery()
            {
                Field = this.Field,
                NoItemsBehavior = this.NoItemsBehavior,
                IsNot = this.IsNot,
                Select = this.Select?.TryClone(),
            };
        }

        object System.ICloneable.Clone() => Clone();

        IWhereBuilder ICloneable<IWhereBuilder>.Clone() => Clone();
        #endregion
    }
}
