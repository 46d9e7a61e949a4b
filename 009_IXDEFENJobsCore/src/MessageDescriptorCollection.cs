using System.Collections.Generic;
using System.Linq;
using Google.Protobuf;
using Google.Protobuf.Reflection;

namespace IXDEFEN.Jobs.Core
{
   /// <summary>
   ///    The message types one side can unpack from an Any, gathered by their .proto files.
   /// </summary>
   public class MessageDescriptorCollection
   {
      private readonly object _lock = new object();
      private readonly HashSet<FileDescriptor> _files = new HashSet<FileDescriptor>();
      private TypeRegistry _typeRegistry = TypeRegistry.Empty;

      public TypeRegistry TypeRegistry
      {
         get { lock (_lock) return _typeRegistry; }
      }

      public void EnsureRegistered(IMessage message) => Add(message.Descriptor.File);

      public void Add(FileDescriptor file) => Add(new[] { file });

      public void Add(IEnumerable<FileDescriptor> files)
      {
         lock (_lock)
         {
            var count = _files.Count;
            _files.UnionWith(files);
            if (_files.Count != count)
               _typeRegistry = TypeRegistry.FromFiles(_files.ToArray());
         }
      }

      /// <summary>
      ///    Finds a message by its full name (IXDEFEN.Jobs.WellKnown.Echo) or, failing that, its short name (Echo).
      /// </summary>
      public bool TryGetByName(string name, out MessageDescriptor messageDescriptor)
      {
         var typeRegistry = TypeRegistry;
         messageDescriptor = typeRegistry.Find(name);
         if (messageDescriptor == null)
         {
            lock (_lock)
               messageDescriptor = _files.SelectMany(f => f.MessageTypes).FirstOrDefault(m => m.Name == name);
         }
         return messageDescriptor != null;
      }
   }
}
