/*
 * Pairs a work item field definition with a selection flag that starts false, and exposes the
 * wrapped field and its name.
 */
namespace Valsato {
    using TeamSystem;

    public class SelectableWorkItemQueryField {
        private WorkItemFieldDefinition _field;
        private bool _selected;

        public SelectableWorkItemQueryField(WorkItemFieldDefinition field) {
            _field = field;
            _selected = false;
        }

        public bool Selected {
            get { return _selected; }
            set {
                if (_selected == value) {
                    return;
                }
                _selected = value;
            }
        }

        public string FieldName {
            // The name is read from the wrapped field on every access, so a null field given to
            // the constructor throws only here.
            get { return _field.Name; }
        }

        public WorkItemFieldDefinition Field {
            get { return _field; }
        }
    }
}
