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
        public FieldReference Field { get; set; }
        #endregion

        #region HasValues
        // Without a subquery only ExecuteOnEmpty has something to write.
        public bool HasValues => null != Field && (null != Select || NoItemsBehaviour == InBuilderNoItemsBehavior.ExecuteOnEmpty);
        #endregion

        #region IsNot
        public bool IsNot { get; set; }
        #endregion

        #region NoItemsBehaviour
        public InBuilderNoItemsBehavior NoItemsBehaviour { get; set; }
        #endregion

        #region Select
        public ISelectBuilder Select { get; set; }
        #endregion

        #region Build()
        public void Build(StringBuilder builder, FormatInfos format, int indent)
        {
            // With no subquery and ExecuteOnEmpty, writes a comparison of an empty string with a
            // message literal, which is never true, so the condition matches no rows instead of
            // emitting an empty IN.
            if (NoItemsBehaviour == InBuilderNoItemsBehavior.ExecuteOnEmpty && null == Select)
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
                NoItemsBehaviour = this.NoItemsBehaviour,
                IsNot = this.IsNot,
                Select = this.Select?.TryClone(),
            };
        }

        object System.ICloneable.Clone() => Clone();

        IWhereBuilder ICloneable<IWhereBuilder>.Clone() => Clone();
        #endregion
    }
}
