/*
 * Stand-in for Windows' cfgmgr32.dll (the Configuration Manager), which Mono on Linux lacks.
 * It answers the calls IXDEFEN.Devices declares as a machine with no devices of interest would:
 * the device tree is the root devnode alone, whose only property is its instance ID; there are no
 * setup or interface classes and no device interfaces; notification registrations succeed and never
 * fire. No device is emulated.
 */
#include <stdint.h>
#include <stdlib.h>

typedef uint32_t CONFIGRET;
typedef uint16_t WCHAR;

#define CR_SUCCESS                  0x00
#define CR_INVALID_POINTER          0x03
#define CR_INVALID_DEVNODE          0x05
#define CR_NO_SUCH_DEVNODE          0x0D
#define CR_REMOVE_VETOED            0x17
#define CR_BUFFER_SMALL             0x1A
#define CR_INVALID_DEVICE_ID        0x1E
#define CR_INVALID_DATA             0x1F
#define CR_NO_SUCH_VALUE            0x25
#define CR_NO_SUCH_REGISTRY_KEY     0x2E
#define CR_ACCESS_DENIED            0x33
#define CR_NO_SUCH_DEVICE_INTERFACE 0x37

#define CM_GETIDLIST_FILTER_PRESENT 0x100
#define PNP_VETO_ILLEGAL_DEVICE_REQUEST 8

/* sizeof(CM_NOTIFY_FILTER): header of four 32-bit fields and a union of MAX_DEVICE_ID_LEN WCHARs. */
#define CM_NOTIFY_FILTER_SIZE (16 + 200 * 2)

typedef struct { uint32_t Data1; uint16_t Data2, Data3; uint8_t Data4[8]; } GUID;
typedef struct { GUID fmtid; uint32_t pid; } DEVPROPKEY;
typedef struct { uint32_t cbSize, Flags, FilterType, Reserved; } CM_NOTIFY_FILTER;

/* The root devnode, the one node every machine has. */
static const uintptr_t root = 1;
static const char root_id[] = "HTREE\\ROOT\\0";
#define ROOT_ID_LEN (sizeof(root_id) - 1)

static int upper(int c) { return c >= 'a' && c <= 'z' ? c - 'a' + 'A' : c; }

/* Device instance IDs compare without regard to case. */
static int is_root_id(const WCHAR *id)
{
    size_t i;
    for (i = 0; i < ROOT_ID_LEN; i++)
        if (id[i] == 0 || upper(id[i]) != upper((unsigned char)root_id[i]))
            return 0;
    return id[i] == 0;
}

static void copy_root_id(WCHAR *buffer)
{
    size_t i;
    for (i = 0; i <= ROOT_ID_LEN; i++)
        buffer[i] = (unsigned char)root_id[i];
}

CONFIGRET CM_Locate_DevNode(uintptr_t *devnode, const WCHAR *id, uint32_t flags)
{
    if (!devnode)
        return CR_INVALID_POINTER;
    /* A null or empty ID names the root. */
    if (!id || id[0] == 0 || is_root_id(id)) {
        *devnode = root;
        return CR_SUCCESS;
    }
    *devnode = 0;
    return CR_NO_SUCH_DEVNODE;
}

CONFIGRET CM_Get_Device_ID(uintptr_t devnode, WCHAR *buffer, int length, int flags)
{
    if (devnode != root)
        return CR_INVALID_DEVNODE;
    if (!buffer)
        return CR_INVALID_POINTER;
    if (length < (int)ROOT_ID_LEN + 1)
        return CR_BUFFER_SMALL;
    copy_root_id(buffer);
    return CR_SUCCESS;
}

/* The root has no parent, child or sibling. */
static CONFIGRET no_relative(uintptr_t *result, uintptr_t devnode)
{
    if (!result)
        return CR_INVALID_POINTER;
    *result = 0;
    return devnode == root ? CR_NO_SUCH_DEVNODE : CR_INVALID_DEVNODE;
}

CONFIGRET CM_Get_Parent(uintptr_t *parent, uintptr_t devnode, uint32_t flags) { return no_relative(parent, devnode); }
CONFIGRET CM_Get_Child(uintptr_t *child, uintptr_t devnode, uint32_t flags) { return no_relative(child, devnode); }
CONFIGRET CM_Get_Sibling(uintptr_t *sibling, uintptr_t devnode, uint32_t flags) { return no_relative(sibling, devnode); }

/* No setup or interface classes are registered, so every index is past the end. */
CONFIGRET CM_Enumerate_Classes(int index, GUID *class_guid, uint32_t flags)
{
    return CR_NO_SUCH_VALUE;
}

/* All present devices means the root; any narrower filter (class, service, relations) matches nothing. */
static int root_listed(uint32_t flags)
{
    return (flags & ~CM_GETIDLIST_FILTER_PRESENT) == 0;
}

CONFIGRET CM_Get_Device_ID_List_Size(int *length, const WCHAR *filter, uint32_t flags)
{
    if (!length)
        return CR_INVALID_POINTER;
    *length = root_listed(flags) ? (int)ROOT_ID_LEN + 2 : 1;
    return CR_SUCCESS;
}

CONFIGRET CM_Get_Device_ID_List(const WCHAR *filter, WCHAR *buffer, int length, uint32_t flags)
{
    int needed = root_listed(flags) ? (int)ROOT_ID_LEN + 2 : 1;
    if (!buffer)
        return CR_INVALID_POINTER;
    if (length < needed)
        return CR_BUFFER_SMALL;
    if (root_listed(flags))
        copy_root_id(buffer);
    buffer[needed - 1] = 0;
    return CR_SUCCESS;
}

CONFIGRET CM_Get_Class_Property_Keys_Ex(GUID *class_guid, DEVPROPKEY *keys, int *count, uint32_t flags, void *machine)
{
    return CR_NO_SUCH_REGISTRY_KEY;
}

CONFIGRET CM_Get_Class_Property_ExW(GUID *class_guid, DEVPROPKEY *key, uint32_t *type, void *buffer, int *size, uint32_t flags, void *machine)
{
    return CR_NO_SUCH_REGISTRY_KEY;
}

/* DEVPKEY_Device_InstanceId, the one property the root carries. */
static const DEVPROPKEY instance_id_key = { { 0x78C34FC8, 0x104A, 0x4ACA, { 0x9E, 0xA4, 0x52, 0x4D, 0x52, 0x99, 0x6E, 0x57 } }, 256 };
#define DEVPROP_TYPE_STRING 0x12

static int is_instance_id_key(const DEVPROPKEY *key)
{
    const uint8_t *a = (const uint8_t *)key, *b = (const uint8_t *)&instance_id_key;
    size_t i;
    for (i = 0; i < sizeof(DEVPROPKEY); i++)
        if (a[i] != b[i])
            return 0;
    return 1;
}

CONFIGRET CM_Get_DevNode_Property_Keys(uintptr_t devnode, DEVPROPKEY *keys, int *count, int flags)
{
    if (devnode != root)
        return CR_INVALID_DEVNODE;
    if (!count)
        return CR_INVALID_POINTER;
    if (!keys || *count < 1) {
        *count = 1;
        return CR_BUFFER_SMALL;
    }
    keys[0] = instance_id_key;
    *count = 1;
    return CR_SUCCESS;
}

CONFIGRET CM_Get_DevNode_Property(uintptr_t devnode, DEVPROPKEY *key, uint32_t *type, void *buffer, int *size, int flags)
{
    int needed = (int)(ROOT_ID_LEN + 1) * 2;
    if (devnode != root)
        return CR_INVALID_DEVNODE;
    if (type)
        *type = 0;
    if (!key || !is_instance_id_key(key))
        return CR_NO_SUCH_VALUE;
    if (!type || !size)
        return CR_INVALID_POINTER;
    *type = DEVPROP_TYPE_STRING;
    if (!buffer || *size < needed) {
        *size = needed;
        return CR_BUFFER_SMALL;
    }
    copy_root_id((WCHAR *)buffer);
    *size = needed;
    return CR_SUCCESS;
}

CONFIGRET CM_Set_DevNode_Property(uintptr_t devnode, DEVPROPKEY *key, uint32_t type, void *buffer, int size, int flags)
{
    return devnode == root ? CR_ACCESS_DENIED : CR_INVALID_DEVNODE;
}

CONFIGRET CM_Get_Device_Interface_Property(const WCHAR *interface_id, DEVPROPKEY *key, uint32_t *type, void *buffer, int *size, int flags)
{
    return CR_NO_SUCH_DEVICE_INTERFACE;
}

CONFIGRET CM_Get_Device_Interface_Property_Keys_ExW(const WCHAR *interface_id, DEVPROPKEY *keys, int *count, int flags, void *machine)
{
    return CR_NO_SUCH_DEVICE_INTERFACE;
}

/* No device has interfaces: the list is the empty multi-string. */
CONFIGRET CM_Get_Device_Interface_List_Size(int *length, GUID *class_guid, const WCHAR *device_id, uint32_t flags)
{
    if (!length || !class_guid)
        return CR_INVALID_POINTER;
    if (device_id && device_id[0] != 0 && !is_root_id(device_id))
        return CR_INVALID_DEVICE_ID;
    *length = 1;
    return CR_SUCCESS;
}

CONFIGRET CM_Get_Device_Interface_List(GUID *class_guid, const WCHAR *device_id, WCHAR *buffer, int length, uint32_t flags)
{
    if (!class_guid || !buffer)
        return CR_INVALID_POINTER;
    if (device_id && device_id[0] != 0 && !is_root_id(device_id))
        return CR_INVALID_DEVICE_ID;
    if (length < 1)
        return CR_BUFFER_SMALL;
    buffer[0] = 0;
    return CR_SUCCESS;
}

/* A registration is kept until unregistered; with nothing to report its callback is never called. */
CONFIGRET CM_Register_Notification(const CM_NOTIFY_FILTER *filter, void *context, void *callback, void **notify_context)
{
    if (!filter || !callback || !notify_context)
        return CR_INVALID_POINTER;
    if (filter->cbSize != CM_NOTIFY_FILTER_SIZE)
        return CR_INVALID_DATA;
    *notify_context = malloc(1);
    return CR_SUCCESS;
}

CONFIGRET CM_Unregister_Notification(void *notify_context)
{
    if (!notify_context)
        return CR_INVALID_POINTER;
    free(notify_context);
    return CR_SUCCESS;
}

/* The root can be neither ejected nor removed. */
static CONFIGRET refuse_removal(uintptr_t devnode, uint32_t *veto_type)
{
    if (devnode != root)
        return CR_INVALID_DEVNODE;
    if (veto_type)
        *veto_type = PNP_VETO_ILLEGAL_DEVICE_REQUEST;
    return CR_REMOVE_VETOED;
}

CONFIGRET CM_Request_Device_Eject(uintptr_t devnode, uint32_t *veto_type, WCHAR *veto_name, int name_length, int flags)
{
    return refuse_removal(devnode, veto_type);
}

CONFIGRET CM_Query_And_Remove_SubTree(uintptr_t devnode, uint32_t *veto_type, WCHAR *veto_name, int name_length, uint32_t flags)
{
    return refuse_removal(devnode, veto_type);
}
