// Stand-in for VisionPro's tool base class, which is not on these machines. It is not VisionPro: it
// runs a tool, keeps its result, raises its change notices, builds its records and saves its fields.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization;

namespace Cognex.VisionPro.Implementation
{
    [Serializable]
    public abstract class CogToolBase : ISerializable, IDisposable, ICloneable
    {
        /// <summary>Change flag raised by Run once the result and message are kept.</summary>
        public const long SfRunStatus = 16L;

        [field: NonSerialized]
        public event EventHandler<CogChangedEventArgs> Changed;

        public CogToolResultConstants LastRunResult { get; private set; }
        public string LastRunMessage { get; private set; } = "";

        protected CogToolBase()
        {
        }

        protected CogToolBase(CogToolBase otherTool)
        {
        }

        /// <summary>
        /// Puts back every saved field of the derived classes; this runs before the derived
        /// constructor's body, which may read them.
        /// </summary>
        protected CogToolBase(SerializationInfo info, StreamingContext context)
        {
            var saved = new Dictionary<string, object>();
            foreach (SerializationEntry entry in info)
                saved[entry.Name] = entry.Value;
            foreach (FieldInfo field in SavedFields())
            {
                object value;
                if (saved.TryGetValue(Key(field), out value))
                    field.SetValue(this, value);
            }
        }

        /// <summary>Saves the instance fields of the derived classes that are not [NonSerialized]
        /// and whose values can be serialized.</summary>
        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            foreach (FieldInfo field in SavedFields())
            {
                object value = field.GetValue(this);
                if (value == null || value.GetType().IsSerializable)
                    info.AddValue(Key(field), value);
            }
        }

        IEnumerable<FieldInfo> SavedFields()
        {
            for (Type type = GetType(); type != typeof(CogToolBase); type = type.BaseType)
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!field.IsNotSerialized && !typeof(Delegate).IsAssignableFrom(field.FieldType))
                        yield return field;
        }

        static string Key(FieldInfo field)
        {
            return field.DeclaringType.FullName + "." + field.Name;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }

        protected abstract object Clone();

        object ICloneable.Clone()
        {
            return Clone();
        }

        protected abstract CogToolResultConstants InternalRun(ref string message);

        protected abstract void InternalCreateCurrentRecord(ICogRecord newRecord, int currentRecordEnable);

        protected abstract void InternalCreateLastRunRecord(ICogRecord newRecord, int lastRunRecordEnable, int lastRunRecordDiagEnable);

        protected void OnChanged(long stateFlags)
        {
            Changed?.Invoke(this, new CogChangedEventArgs(stateFlags));
        }

        /// <summary>Runs the tool once; an exception counts as an error with its message.</summary>
        public void Run()
        {
            string message = "";
            CogToolResultConstants result;
            try
            {
                result = InternalRun(ref message);
            }
            catch (Exception ex)
            {
                result = CogToolResultConstants.Error;
                message = ex.Message;
            }
            LastRunResult = result;
            LastRunMessage = message ?? "";
            OnChanged(SfRunStatus);
        }

        public ICogRecord CreateCurrentRecord()
        {
            var record = new CogRecord("Current", GetType(), 0, false, this, "Current");
            InternalCreateCurrentRecord(record, -1);
            return record;
        }

        public ICogRecord CreateLastRunRecord()
        {
            var record = new CogRecord("LastRun", GetType(), 0, false, this, "LastRun");
            InternalCreateLastRunRecord(record, -1, -1);
            return record;
        }
    }

    public class CogChangedEventArgs : EventArgs
    {
        public CogChangedEventArgs(long stateFlags)
        {
            StateFlags = stateFlags;
        }

        public long StateFlags { get; }
    }
}
