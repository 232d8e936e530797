/*
 * Wraps Team Foundation work item fields and their definitions so callers can read current values,
 * original values and allowed values. A WorkItemField starts attached and reads through to the
 * live Field; Detach copies the value, original value and allowed values into local fields, after
 * which reads come from that snapshot and IsDirty throws. WorkItemFieldDefinition forwards
 * definition properties and compares by reference name, which is also what WorkItemField equality
 * rests on. WorkItemLinkCollection only stores a non-null link collection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.TeamFoundation.WorkItemTracking.Client;

namespace Valsato.TeamSystem {
    public class WorkItemField : IEquatable<WorkItemField> {
		private Field _field;
		private WorkItem _workItem;
		private WorkItemFieldDefinition _definition;
		private object _originalValue;
		private object _value;
		private WorkItemFieldState _state;
        private List<string> _allowedValueList;

		/// <summary>
		/// Copies the live field's allowed values into a new list; returns null rather than an
		/// empty list when there are none, so callers of AllowedValueCollection must expect null.
		/// </summary>
		private List<string> ExtractAllowedValues() {
			if (_field.AllowedValues == null || _field.AllowedValues.Count == 0) {
				return null;
			}
			List<string> result = new List<string>();
			foreach (string value in _field.AllowedValues) {
				result.Add(value);
			}
			return result;
		}


        /// <summary>
        /// Builds a WorkItemField attached to a WorkItem instance
        /// </summary>
        internal WorkItemField(WorkItem workItem, Field field) {
            if (workItem == null) {
                throw new ArgumentNullException("workItem");
            }
            if (field == null) {
                throw new ArgumentNullException("field");
            }
            // The field must belong to this same work item: its project URI and work item id are
            // compared with those of the wrapper, and a mismatch throws ArgumentException.
            if (field.WorkItem.Project.Uri != workItem.Project.TFSProject.Uri || field.WorkItem.Id != workItem.Id) {
                throw new ArgumentException("field doesn't match the given WorkItem.");
            }
            _workItem = workItem;
            _field = field;
            _definition = new WorkItemFieldDefinition(this._field.FieldDefinition);
            _state = WorkItemFieldState.Attached;
        }

		/// <summary>
		/// Detaching is one-way, since the state is set to Attached only in the constructor, and a
		/// second call returns early so the first snapshot is kept.
		/// </summary>
		public void Detach() {
			if (State == WorkItemFieldState.Detached) {
				// Do nothing
				return;
			}
			_originalValue = _field.OriginalValue;
			_value = _field.Value;
			_state = WorkItemFieldState.Detached;
            _allowedValueList = ExtractAllowedValues();
		}

		public WorkItemFieldState State {
            get { return _state; }
        }

		/// <summary>
		/// Renvoie la liste des valeurs autorisées pour le champs.
		/// En état détaché, la liste des valeurs autorisées au moment
		/// du détachement est renvoyée, sinon c'est la liste courante qui l'est.
		/// </summary>
		public System.Collections.Generic.ICollection<string> AllowedValueCollection {
			get {
				if (this.State == WorkItemFieldState.Detached) {
					// Snapshot taken at Detach, which is null when the field had no allowed values
					// at that moment.
					return _allowedValueList;
				} else {
					return ExtractAllowedValues();
				}
			}
		}

		public WorkItemFieldDefinition Definition { 
			get { return _definition; } 
		}

		public object Value {
			get { 
				if (State == WorkItemFieldState.Detached) {
					return _value;
				} else {
					return _field.Value;
				}
			}
		}

		public object OriginalValue {
			get {
				if (State == WorkItemFieldState.Detached) {
					return _originalValue;
				} else {
					return _field.OriginalValue;
				}
			}
		}

		public bool IsDirty {
			get {
				if (State == WorkItemFieldState.Detached) {
					// Dirtiness is not captured by Detach, so in detached state it cannot be
					// answered.
					throw new System.InvalidOperationException("IsDirty is not available in detached state");
				} else {
					return _field.IsDirty;
				}
			}
		}

    
        #region IEquatable<WorkItemField> Members

        public bool Equals(WorkItemField other) {
            if (other == null) {
                return false;
            }
            // Two fields are equal when their definitions share a reference name; the work item
            // and the values are ignored.
            return this.Definition.Equals(other.Definition);
        }

        #endregion
    }

    [System.Diagnostics.DebuggerDisplay(@"\{{Name}: {ReferenceName}\}")]
    public class WorkItemFieldDefinition : IEquatable<WorkItemFieldDefinition> {
        public const string ReferenceNameArea = "System.AreaId";
        public const string ReferenceNameIteration = "System.IterationId";
        private FieldDefinition _fieldDefinition;

        internal WorkItemFieldDefinition(FieldDefinition fieldDefinition) {
            _fieldDefinition = fieldDefinition;
        }

        /// <summary>
        /// Scans the fields of the wrapped TFS work item for the first one with a matching
        /// reference name and returns null when none match.
        /// </summary>
        public static WorkItemFieldDefinition GetByReferenceName(WorkItem wi, string referenceName) {
            var fieldDefinition = (from fieldItem in wi.TFSWorkItem.Fields.Cast<Field>()
                                   where fieldItem.ReferenceName == referenceName
                                   select fieldItem.FieldDefinition).FirstOrDefault();
            if (fieldDefinition != null)
                return new WorkItemFieldDefinition(fieldDefinition);
            return null;
        }

		public string Name {
			get {
				return _fieldDefinition.Name;
			}
		}

		public bool CanSortBy {
			get {
				return _fieldDefinition.CanSortBy;
			}
		}

        public Type FieldType {
            get { return _fieldDefinition.SystemType; }
        }
        

		public string ReferenceName {
			get {
				return _fieldDefinition.ReferenceName;
			}
		}

		public bool IsEditable {
			get {
				return _fieldDefinition.IsEditable;
			}
		}

		public bool IsComputed {
			get {
				return _fieldDefinition.IsComputed;
			}
		}

		public bool IsQueryable {
			get {
				return _fieldDefinition.IsQueryable;
			}
		}

        /// <summary>
        /// Returns null when T differs from the field's system type, otherwise a list of the
        /// allowed values cast to T; values whose cast throws are skipped, so the list may be
        /// shorter than AllowedValues or empty.
        /// </summary>
        public System.Collections.Generic.List<T> GetAllowedValues<T>() {
			// le type passé en Type <T> correspond il à celui du champs ? sinon on
			// retourne null
			if (typeof(T) != this._fieldDefinition.SystemType)
				return null;
			// le champs a t'il des valeurs, sinon renvoi d'une liste vide
            System.Collections.Generic.List<T> listeRetour = 
				new System.Collections.Generic.List<T>();
			foreach(object valeur in this._fieldDefinition.AllowedValues){
				try {
                    listeRetour.Add((T)valeur);
				} catch {
				}
			}
            return listeRetour;
		}

		public string HelpText {
			get {
				return _fieldDefinition.HelpText;
			}
		}

		internal FieldDefinition TFSField {
			get {
				return _fieldDefinition;
			}
		}

		/// <summary>
		/// Same null-or-empty test as ExtractAllowedValues, but applied to the definition rather
		/// than to a field.
		/// </summary>
		public bool HasAllowedValues {
			get {
				return _fieldDefinition.AllowedValues != null && _fieldDefinition.AllowedValues.Count > 0;
			}
		}

        #region IEquatable<WorkItemFieldDefinition> Members

        public bool Equals(WorkItemFieldDefinition other) {
            if (other == null) {
                return false;
            }
            // String equality here is ordinal and case-sensitive, so names differing only in case
            // count as unequal.
            return other.ReferenceName == this.ReferenceName;
        }

        #endregion
    }

	public class WorkItemLinkCollection {
		private LinkCollection _collection;

		internal WorkItemLinkCollection(LinkCollection collection) {
			if (collection == null) {
				throw new ArgumentNullException("collection");
			}
			_collection = collection;
		}
	}

	public enum WorkItemFieldState {
		Attached,
		Detached
	}
}
