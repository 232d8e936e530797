/*
 * Turns a ModelDefinition into source text through CodeDOM, so the output is in whatever language
 * the given provider writes. GenerateModel puts every class into one namespace and writes the
 * whole unit in one call. GenerateClass adds the wrapped-item field, a constructor, a get-only
 * WorkItem property and one property per field from GenerateProperty. WorkItemReference and
 * Document are shared helpers: one builds the this._workItem expression, the other the XML summary
 * comments.
 */
using System;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.IO;

namespace Valsato.Model.Generator {
    /// <summary>
    /// Writes the code of a model: in its namespace, one partial class per class definition, built on a
    /// Valsato.TeamSystem.WorkItem, with one property per field, marked with the field's reference name
    /// and read through WorkItem.Field&lt;T&gt; and written through WorkItem.SetField&lt;T&gt;.
    /// </summary>
    public class Engine {
        /// <summary>
        /// Used only as a type name in the generated code, so it must resolve in the project that
        /// compiles that code.
        /// </summary>
        const string WorkItemType = "Valsato.TeamSystem.WorkItem";
        const string WorkItemField = "_workItem";

        public void GenerateModel(ModelDefinition model, CodeDomProvider provider, TextWriter writer) {
            // The namespace name is trimmed so that surrounding spaces are not written into the
            // namespace declaration.
            CodeNamespace ns = new CodeNamespace(model.Namespace.Trim());
            // A null class list gives an empty namespace rather than an exception.
            foreach (ModelClassDefinition classDefinition in model.ClassDefinitions ?? new ModelClassDefinition[0]) {
                ns.Types.Add(GenerateClass(classDefinition));
            }
            CodeCompileUnit unit = new CodeCompileUnit();
            unit.Namespaces.Add(ns);
            // BracingStyle "C" puts each opening brace on its own line.
            provider.GenerateCodeFromCompileUnit(unit, writer, new CodeGeneratorOptions { BracingStyle = "C" });
        }

        static CodeTypeDeclaration GenerateClass(ModelClassDefinition classDefinition) {
            // The class is partial, so other source files can add members to the same class.
            CodeTypeDeclaration type = new CodeTypeDeclaration(classDefinition.ClassName) { IsPartial = true };
            // Without a description the summary falls back to the work item type, for example "A
            // Bug work item."
            Document(type, classDefinition.Description ?? string.Format("A {0} work item.", classDefinition.WorkItemType));

            // The constructor below is the only generated code that assigns this field.
            type.Members.Add(new CodeMemberField(WorkItemType, WorkItemField));
            CodeConstructor constructor = new CodeConstructor { Attributes = MemberAttributes.Public };
            constructor.Parameters.Add(new CodeParameterDeclarationExpression(WorkItemType, "workItem"));
            constructor.Statements.Add(new CodeAssignStatement(WorkItemReference(), new CodeArgumentReferenceExpression("workItem")));
            Document(constructor, string.Format("Wraps a work item of type {0}.", classDefinition.WorkItemType));
            type.Members.Add(constructor);

            // With HasSet false the property is get-only; Final keeps it non-virtual.
            CodeMemberProperty workItem = new CodeMemberProperty {
                Name = "WorkItem",
                Type = new CodeTypeReference(WorkItemType),
                Attributes = MemberAttributes.Public | MemberAttributes.Final,
                HasSet = false
            };
            workItem.GetStatements.Add(new CodeMethodReturnStatement(WorkItemReference()));
            Document(workItem, "The wrapped work item.");
            type.Members.Add(workItem);

            // A null field list gives a class that has only the wrapper members.
            foreach (ModelFieldDefinition field in classDefinition.FieldDefinitions ?? new ModelFieldDefinition[0]) {
                type.Members.Add(GenerateProperty(field));
            }
            return type;
        }

        static CodeMemberProperty GenerateProperty(ModelFieldDefinition field) {
            CodeTypeReference fieldType = new CodeTypeReference(field.TypeName);
            // Type.GetType resolves only names it can find, such as System.Int32. Any other name
            // gives null, and the type is then used exactly as written and never made nullable.
            Type known = Type.GetType(field.TypeName);
            // A value type that may be null becomes Nullable<T>: System.Int32 with IsNotNull false
            // gives int? in C#. Reference types and not-null fields keep the plain type.
            if (known != null && known.IsValueType && !field.IsNotNull)
                fieldType = new CodeTypeReference(typeof(Nullable<>).FullName, fieldType);

            CodeMemberProperty property = new CodeMemberProperty {
                Name = field.PropertyName,
                Type = fieldType,
                Attributes = MemberAttributes.Public | MemberAttributes.Final
            };
            // The attribute is named in full and holds the field's reference name.
            property.CustomAttributes.Add(new CodeAttributeDeclaration("Valsato.TeamSystem.Model.Field",
                new CodeAttributeArgument(new CodePrimitiveExpression(field.ReferenceName))));
            // Without a description the summary is the field's display name.
            Document(property, field.Description ?? field.Name);

            CodePrimitiveExpression referenceName = new CodePrimitiveExpression(field.ReferenceName);
            // The getter passes fieldType as the type argument, so a nullable property reads
            // Field<int?> rather than Field<int>.
            property.GetStatements.Add(new CodeMethodReturnStatement(new CodeMethodInvokeExpression(
                new CodeMethodReferenceExpression(WorkItemReference(), "Field", fieldType), referenceName)));
            // A read-only field gets no set statements, and a property without set statements is
            // generated with a getter only.
            if (!field.IsReadOnly) {
                // The setter passes the property's incoming value, with the same type argument as
                // the getter.
                property.SetStatements.Add(new CodeMethodInvokeExpression(
                    new CodeMethodReferenceExpression(WorkItemReference(), "SetField", fieldType),
                    referenceName, new CodePropertySetValueReferenceExpression()));
            }
            return property;
        }

        static CodeFieldReferenceExpression WorkItemReference() {
            // Builds a new this._workItem expression on every call.
            return new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), WorkItemField);
        }

        static void Document(CodeTypeMember member, string text) {
            // The summary tags are written as documentation comments, which means /// in C#.
            member.Comments.Add(new CodeCommentStatement("<summary>", true));
            // Each line of a multi-line text becomes its own comment line. Escape turns characters
            // such as < and & into entities, so the text cannot break the XML of the summary.
            foreach (string line in text.Split(new[] { "\r\n", "\n" }, StringSplitOptions.None))
                member.Comments.Add(new CodeCommentStatement(System.Security.SecurityElement.Escape(line), true));
            member.Comments.Add(new CodeCommentStatement("</summary>", true));
        }
    }
}
