/*
 * Holds protobuf file descriptors in a set, keeping each instance once.
 */
using Google.Protobuf.Reflection;

namespace IXDEFEN.Jobs.Worker;

public class FileDescriptorCollection : HashSet<FileDescriptor>
{
    public FileDescriptorCollection() {}
}
