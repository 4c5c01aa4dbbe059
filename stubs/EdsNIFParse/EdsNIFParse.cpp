// Stand-in for EdsNIFParse.dll, the native settings-file library that NIFParseWrap calls and that
// can't be had here. Written from the calls in NIFParseWrap; the schema follows the ContainerID
// names, and the byte layout of EdsCfpSerialize is this stand-in's own.
#include <cstdint>
#include <cstring>
#include <fstream>
#include <iterator>
#include <sstream>
#include <string>
#include <vector>

typedef int32_t EdsError;

enum : EdsError
{
    EDS_ERR_OK = 0x00000000,
    EDS_ERR_TYPE_MISMATCH = 0x0000FF01,
    EDS_ERR_SIZE = 0x0000FF02,
    EDS_ERR_ALREADY_INITIALIZED = 0x0000FF0A,
    EDS_ERR_OBJECT_NOT_FOUND = 0x0000FF0B,
    EDS_ERR_NOT_EXIST_OBJECT = 0x0000FF0C,
    EDS_ERR_NOT_INITIALIZED = 0x0000FF0D,
    EDS_ERR_NOT_SUPPORTED = 0x00000007,
    EDS_ERR_INVALID_PARAMETER = 0x00000060,
    EDS_ERR_DOMAIN_ReadUInt32 = 0x00020000,
    EDS_ERR_DOMAIN_ReadUInt64 = 0x00040000,
    EDS_ERR_DOMAIN_ReadBytes = 0x00080000,
    EDS_ERR_DOMAIN_Deserialize = 0x00100000,
    EDS_ERR_DOMAIN_CEdsContainer_HEAD = 0x00200000,
    EDS_ERR_DOMAIN_CEdsContainer_DATA = 0x00400000,
    EDS_ERR_DOMAIN_CEdsContainer_NWST = 0x00800000,
    EDS_ERR_DOMAIN_CEdsContainer_WSET = 0x01000000,
    EDS_ERR_DOMAIN_CEdsContainer_NSET = 0x02000000,
    EDS_ERR_DOMAIN_CEdsContainer_ACTS = 0x04000000,
};

enum : uint32_t
{
    kEdsCreateNew = 0,
    kEdsCreateAlways = 1,
    kEdsOpenExisting = 2,
    kEdsOpenAlways = 3,
    kEdsTruncateExisting = 4,
    kEdsAccessRead = 0,
};

enum : uint32_t
{
    kEdsMainContainer = 103,
    kEdsBoolContainer = 105,
    kEdsStringContainer = 106,
    kEdsBytesContainer = 107,
    kEdsUInt32Container = 108,
    kEdsUInt64Container = 109,
};

// ContainerID order: 0 is the root, the data IDs follow the last container.
static const char* const kEdsContainerNames[] = {
    "Root", "Head", "Data", "Nset", "Nwst", "Wset", "Wnab", "Ipv4", "Ipv6", "Acts", "Mode", "Ftst", "Ftfs",
    "Fsfs", "Sffs", "Pcst", "Pchi", "Spst", "Smhi", "Simg", "Prst", "Prhi", "Past", "Pahi", "Isst", "Isif" };
static const int kEdsContainerCount = sizeof(kEdsContainerNames) / sizeof(kEdsContainerNames[0]);

// Data items in ContainerID order, each group under the container its IDs are named after.
// u uint32, b bool, w uint64, 4 IPv4 address, 6 MAC address, x 16 bytes (IPv6 address, uuid),
// n string of 32 (names, SSID), k string of 64 (keys, users, passwords), p string of 256 (addresses, paths).
static const char* const kEdsSchema[] = {
    "Head fver:u ofcn:u ofcy:u mdid:u chsm:u",
    "Nset snme:n smtd:u nwnm:n acnm:n dbga:u",
    "Nwst nmme:n nmtd:u v6us:b",
    "Wset ctyp:u ssid:n nwch:u wnau:u",
    "Wnab crtp:u ewki:u ekct:u ekey:k",
    "Ipv4 ipat:u ipad:4 sbnm:4 gwad:4 pdns:4 sdns:4 dnss:u",
    "Ipv6 ivss:u ivd6:u ivms:u v6ad:x v6pf:u v6gw:x v6pd:x v6sd:x 6dss:u dbga:u dbgb:u dbgc:u",
    "Acts anme:n mode:u",
    "Ftst ftpm:u",
    "Ftfs ftad:p ftsn:u ftun:k ftup:k ftfp:p fpop:u fttm:u ftop:u ftsp:u fpss:u fpsa:p fpsn:u fpsp:u",
    "Fsfs fsts:u fsdc:u",
    "Sffs sfvr:u sfun:k sfpw:k",
    "Pchi uuid:x fdnm:n dmad:6",
    "Smhi suid:x sfnm:n sdma:6",
    "Simg swim:u days:w rtng:u hsim:u heim:u",
    "Prhi puid:x pfnm:n pdma:6",
    "Pahi auid:x afnm:n adma:6",
    "Isif fmat:u btrt:u rslt:u achn:u ispr:u dipa:u dpno:u fecp:u fitv:u",
};

struct EdsItem
{
    int container;
    uint32_t type;
    uint32_t size;
};

struct EdsNode
{
    int refs;
    int id;
    int schema;
    EdsNode* parent;
    std::vector<std::pair<int, std::vector<uint8_t>>> values;
    std::vector<EdsNode*> children;
    std::string file;
    uint32_t access;
};

struct EdsReader
{
    const uint8_t* data;
    uint32_t left;
    int container;
};

static bool gInitialized = false;
static std::vector<EdsItem> gItems;

static const EdsItem* FindItem(int id)
{
    int index = id - kEdsContainerCount;
    return index >= 0 && index < (int)gItems.size() ? &gItems[index] : nullptr;
}

static bool IsContainer(int id)
{
    return id > 0 && id < kEdsContainerCount;
}

static void LoadSchema()
{
    for (const char* group : kEdsSchema)
    {
        std::istringstream words(group);
        std::string name, item;
        words >> name;
        int container = 0;
        while (name != kEdsContainerNames[container])
            container++;
        while (words >> item)
        {
            switch (item.back())
            {
                case 'u': gItems.push_back({ container, kEdsUInt32Container, 4 }); break;
                case 'b': gItems.push_back({ container, kEdsBoolContainer, 4 }); break;
                case 'w': gItems.push_back({ container, kEdsUInt64Container, 8 }); break;
                case '4': gItems.push_back({ container, kEdsBytesContainer, 4 }); break;
                case '6': gItems.push_back({ container, kEdsBytesContainer, 6 }); break;
                case 'x': gItems.push_back({ container, kEdsBytesContainer, 16 }); break;
                case 'n': gItems.push_back({ container, kEdsStringContainer, 32 }); break;
                case 'k': gItems.push_back({ container, kEdsStringContainer, 64 }); break;
                case 'p': gItems.push_back({ container, kEdsStringContainer, 256 }); break;
            }
        }
    }
}

// A new node holds one reference, the caller's or its parent's.
static EdsNode* NewNode(int id, int schema, EdsNode* parent)
{
    EdsNode* node = new EdsNode{ 1, id, schema, parent, {}, {} };
    for (size_t i = 0; i < gItems.size(); i++)
    {
        if (gItems[i].container == schema)
            node->values.push_back({ kEdsContainerCount + (int)i, std::vector<uint8_t>(gItems[i].size) });
    }
    if (parent != nullptr)
        parent->children.push_back(node);
    return node;
}

static void Release(EdsNode* node)
{
    if (--node->refs > 0)
        return;
    for (EdsNode* child : node->children)
    {
        child->parent = nullptr;
        Release(child);
    }
    delete node;
}

static EdsNode* Copy(const EdsNode* from, int id, EdsNode* parent)
{
    EdsNode* node = new EdsNode{ 1, id, from->schema, parent, from->values, {} };
    for (const EdsNode* child : from->children)
        node->children.push_back(Copy(child, child->id, node));
    return node;
}

static std::vector<uint8_t>* FindValue(EdsNode* node, int id)
{
    for (auto& value : node->values)
    {
        if (value.first == id)
            return &value.second;
    }
    return nullptr;
}

// The index-th child held under id, or null.
static EdsNode** FindChild(EdsNode* node, int id, int index)
{
    for (EdsNode*& child : node->children)
    {
        if (child->id == id && index-- == 0)
            return &child;
    }
    return nullptr;
}

// The value and schema entry of the item id in node.
static EdsError FindData(EdsNode* node, int id, const void* data, std::vector<uint8_t>*& value, const EdsItem*& item)
{
    if (!gInitialized)
        return EDS_ERR_NOT_INITIALIZED;
    if (node == nullptr || data == nullptr)
        return EDS_ERR_INVALID_PARAMETER;
    value = FindValue(node, id);
    if (value == nullptr)
        return EDS_ERR_OBJECT_NOT_FOUND;
    item = FindItem(id);
    return EDS_ERR_OK;
}

// Checks a data call against the item: NIFParseWrap reads and writes a bool as a UInt32Container
// word and reads a string's bytes as a BytesContainer.
static EdsError CheckData(EdsNode* node, int id, uint32_t type, uint32_t size, void* data, std::vector<uint8_t>*& value)
{
    const EdsItem* item;
    EdsError err = FindData(node, id, data, value, item);
    if (err != EDS_ERR_OK)
        return err;
    if (type != item->type && !(item->type == kEdsBoolContainer && type == kEdsUInt32Container)
        && !(item->type == kEdsStringContainer && type == kEdsBytesContainer))
        return EDS_ERR_TYPE_MISMATCH;
    if (size != item->size)
        return EDS_ERR_SIZE;
    return EDS_ERR_OK;
}

static EdsNode* Root(EdsNode* node)
{
    while (node->parent != nullptr)
        node = node->parent;
    return node;
}

static void Put(std::vector<uint8_t>& out, const void* data, size_t size)
{
    const uint8_t* bytes = (const uint8_t*)data;
    out.insert(out.end(), bytes, bytes + size);
}

static void PutU32(std::vector<uint8_t>& out, uint32_t value)
{
    Put(out, &value, 4);
}

// The stand-in's layout: a child count, then each child as its id, its schema id, its item count,
// each item as id, type, size and value, and its own children in the same form.
static void WriteChildren(std::vector<uint8_t>& out, const EdsNode* node)
{
    PutU32(out, (uint32_t)node->children.size());
    for (const EdsNode* child : node->children)
    {
        PutU32(out, (uint32_t)child->id);
        PutU32(out, (uint32_t)child->schema);
        PutU32(out, (uint32_t)child->values.size());
        for (const auto& value : child->values)
        {
            const EdsItem* item = FindItem(value.first);
            PutU32(out, (uint32_t)value.first);
            PutU32(out, item->type);
            PutU32(out, item->size);
            Put(out, value.second.data(), value.second.size());
        }
        WriteChildren(out, child);
    }
}

static EdsError Fail(const EdsReader& reader, EdsError err)
{
    switch (reader.container)
    {
        case 1: err |= EDS_ERR_DOMAIN_CEdsContainer_HEAD; break;
        case 2: err |= EDS_ERR_DOMAIN_CEdsContainer_DATA; break;
        case 3: err |= EDS_ERR_DOMAIN_CEdsContainer_NSET; break;
        case 4: err |= EDS_ERR_DOMAIN_CEdsContainer_NWST; break;
        case 5: err |= EDS_ERR_DOMAIN_CEdsContainer_WSET; break;
        case 9: err |= EDS_ERR_DOMAIN_CEdsContainer_ACTS; break;
    }
    return err | EDS_ERR_DOMAIN_Deserialize;
}

static void Read(EdsReader& reader, void* out, uint32_t size, EdsError domain)
{
    if (reader.left < size)
        throw Fail(reader, EDS_ERR_SIZE | domain);
    memcpy(out, reader.data, size);
    reader.data += size;
    reader.left -= size;
}

static uint32_t ReadU32(EdsReader& reader)
{
    uint32_t value;
    Read(reader, &value, 4, EDS_ERR_DOMAIN_ReadUInt32);
    return value;
}

static void ReadChildren(EdsReader& reader, EdsNode* node)
{
    reader.container = node->id;
    uint32_t count = ReadU32(reader);
    for (uint32_t i = 0; i < count; i++)
    {
        reader.container = node->id;
        int id = (int)ReadU32(reader);
        int schema = (int)ReadU32(reader);
        if (!IsContainer(id) || !IsContainer(schema))
            throw Fail(reader, EDS_ERR_INVALID_PARAMETER);
        EdsNode* child = NewNode(id, schema, node);
        reader.container = id;
        uint32_t values = ReadU32(reader);
        for (uint32_t j = 0; j < values; j++)
        {
            int itemId = (int)ReadU32(reader);
            uint32_t type = ReadU32(reader);
            uint32_t size = ReadU32(reader);
            std::vector<uint8_t>* value = FindValue(child, itemId);
            if (value == nullptr)
                throw Fail(reader, EDS_ERR_INVALID_PARAMETER);
            if (type != FindItem(itemId)->type || size != FindItem(itemId)->size)
                throw Fail(reader, EDS_ERR_TYPE_MISMATCH);
            Read(reader, value->data(), size, type == kEdsUInt64Container ? EDS_ERR_DOMAIN_ReadUInt64
                : type == kEdsBytesContainer || type == kEdsStringContainer ? EDS_ERR_DOMAIN_ReadBytes : EDS_ERR_DOMAIN_ReadUInt32);
        }
        ReadChildren(reader, child);
    }
}

// Parses bytes written by WriteChildren into a new root; it keeps nothing of the buffer.
static EdsError Parse(const uint8_t* data, uint32_t size, EdsNode** outRef)
{
    EdsReader reader = { data, size, 0 };
    EdsNode* root = NewNode(0, 0, nullptr);
    try
    {
        ReadChildren(reader, root);
    }
    catch (EdsError err)
    {
        Release(root);
        return err;
    }
    *outRef = root;
    return EDS_ERR_OK;
}

#define EDS_CHECK(ref) \
    if (!gInitialized) return EDS_ERR_NOT_INITIALIZED; \
    if ((ref) == nullptr) return EDS_ERR_INVALID_PARAMETER

extern "C"
{
    EdsError EdsCfpInitialize()
    {
        if (gInitialized)
            return EDS_ERR_ALREADY_INITIALIZED;
        if (gItems.empty())
            LoadSchema();
        gInitialized = true;
        return EDS_ERR_OK;
    }

    EdsError EdsCfpTerminate()
    {
        if (!gInitialized)
            return EDS_ERR_NOT_INITIALIZED;
        gInitialized = false;
        return EDS_ERR_OK;
    }

    EdsError EdsCfpRetain(EdsNode* inRef)
    {
        EDS_CHECK(inRef);
        inRef->refs++;
        return EDS_ERR_OK;
    }

    EdsError EdsCfpRelease(EdsNode* inRef)
    {
        EDS_CHECK(inRef);
        Release(inRef);
        return EDS_ERR_OK;
    }

    EdsError EdsCfpCreateEmptyRef(int32_t version, EdsNode** outRef)
    {
        EDS_CHECK(outRef);
        *outRef = NewNode(0, 0, nullptr);
        EdsNode* head = NewNode(1, 1, *outRef);
        uint32_t fver = (uint32_t)version;
        memcpy(FindValue(head, kEdsContainerCount)->data(), &fver, 4);
        return EDS_ERR_OK;
    }

    EdsError EdsCfpCreateContainerWithSubID(EdsNode* inRef, int32_t inId, EdsNode** outRef, int32_t subID)
    {
        EDS_CHECK(inRef);
        if (outRef == nullptr || !IsContainer(inId) || !IsContainer(subID))
            return EDS_ERR_INVALID_PARAMETER;
        *outRef = NewNode(inId, subID, inRef);
        (*outRef)->refs++;
        return EDS_ERR_OK;
    }

    EdsError EdsCfpCreateContainer(EdsNode* inRef, int32_t inId, EdsNode** outRef)
    {
        return EdsCfpCreateContainerWithSubID(inRef, inId, outRef, inId);
    }

    EdsError EdsCfpGetContainerAtIndex(EdsNode* inRef, int32_t inId, int32_t inIndex, EdsNode** outRef)
    {
        EDS_CHECK(inRef);
        if (outRef == nullptr)
            return EDS_ERR_INVALID_PARAMETER;
        EdsNode** child = FindChild(inRef, inId, inIndex);
        if (child == nullptr)
            return EDS_ERR_OBJECT_NOT_FOUND;
        *outRef = *child;
        (*outRef)->refs++;
        return EDS_ERR_OK;
    }

    EdsError EdsCfpGetContainer(EdsNode* inRef, int32_t inId, EdsNode** outRef)
    {
        return EdsCfpGetContainerAtIndex(inRef, inId, 0, outRef);
    }

    EdsError EdsCfpSetContainerAtIndex(EdsNode* inRef, int32_t inId, int32_t inIndex, EdsNode* inSetRef)
    {
        EDS_CHECK(inRef);
        if (inSetRef == nullptr || !IsContainer(inId))
            return EDS_ERR_INVALID_PARAMETER;
        EdsNode** child = FindChild(inRef, inId, inIndex);
        if (child == nullptr)
            return EDS_ERR_OBJECT_NOT_FOUND;
        EdsNode* old = *child;
        *child = Copy(inSetRef, inId, inRef);
        old->parent = nullptr;
        Release(old);
        return EDS_ERR_OK;
    }

    EdsError EdsCfpSetContainer(EdsNode* inRef, int32_t inId, EdsNode* inSetRef)
    {
        EDS_CHECK(inRef);
        if (inSetRef == nullptr || !IsContainer(inId))
            return EDS_ERR_INVALID_PARAMETER;
        if (FindChild(inRef, inId, 0) != nullptr)
            return EdsCfpSetContainerAtIndex(inRef, inId, 0, inSetRef);
        inRef->children.push_back(Copy(inSetRef, inId, inRef));
        return EDS_ERR_OK;
    }

    EdsError EdsCfpGetContainerDescCount(EdsNode* inRef, int32_t* outNum)
    {
        EDS_CHECK(inRef);
        if (outNum == nullptr)
            return EDS_ERR_INVALID_PARAMETER;
        *outNum = (int32_t)(inRef->values.size() + inRef->children.size());
        return EDS_ERR_OK;
    }

    EdsError EdsCfpGetContainerDesc(EdsNode* inRef, uint32_t inSize, uint32_t* outRef)
    {
        EDS_CHECK(inRef);
        if (outRef == nullptr)
            return EDS_ERR_INVALID_PARAMETER;
        if (inSize < 12 * (inRef->values.size() + inRef->children.size()))
            return EDS_ERR_SIZE;
        for (const auto& value : inRef->values)
        {
            const EdsItem* item = FindItem(value.first);
            *outRef++ = (uint32_t)value.first;
            *outRef++ = item->size;
            *outRef++ = item->type;
        }
        for (const EdsNode* child : inRef->children)
        {
            *outRef++ = (uint32_t)child->id;
            *outRef++ = (uint32_t)(child->values.size() + child->children.size());
            *outRef++ = kEdsMainContainer;
        }
        return EDS_ERR_OK;
    }

    EdsError EdsCfpGetContainerDataType(EdsNode* inRef, int32_t inId, uint32_t* outType)
    {
        std::vector<uint8_t>* value;
        const EdsItem* item;
        EdsError err = FindData(inRef, inId, outType, value, item);
        if (err == EDS_ERR_OK)
            *outType = item->type;
        return err;
    }

    EdsError EdsCfpGetContainerDataSize(EdsNode* inRef, int32_t inId, uint32_t* outSize)
    {
        std::vector<uint8_t>* value;
        const EdsItem* item;
        EdsError err = FindData(inRef, inId, outSize, value, item);
        if (err == EDS_ERR_OK)
            *outSize = item->size;
        return err;
    }

    EdsError EdsCfpGetContainerData(EdsNode* inRef, int32_t inId, uint32_t inType, uint32_t inSize, void* outData)
    {
        std::vector<uint8_t>* value;
        EdsError err = CheckData(inRef, inId, inType, inSize, outData, value);
        if (err == EDS_ERR_OK)
            memcpy(outData, value->data(), inSize);
        return err;
    }

    EdsError EdsCfpSetContainerData(EdsNode* inRef, int32_t inId, uint32_t inType, uint32_t inSize, void* inData)
    {
        std::vector<uint8_t>* value;
        EdsError err = CheckData(inRef, inId, inType, inSize, inData, value);
        if (err == EDS_ERR_OK)
            memcpy(value->data(), inData, inSize);
        return err;
    }

    EdsError EdsCfpCreateRef(const char* inFileName, uint32_t inCreateDisposition, uint32_t inDesiredAccess, EdsNode** outRef)
    {
        EDS_CHECK(outRef);
        if (inFileName == nullptr)
            return EDS_ERR_INVALID_PARAMETER;
        std::ifstream in(inFileName, std::ios::binary);
        EdsError err = EDS_ERR_OK;
        if (!in && (inCreateDisposition == kEdsOpenExisting || inCreateDisposition == kEdsTruncateExisting))
            err = EDS_ERR_NOT_EXIST_OBJECT;
        else if (in && inCreateDisposition == kEdsCreateNew)
            err = EDS_ERR_INVALID_PARAMETER;
        else if (in && (inCreateDisposition == kEdsOpenExisting || inCreateDisposition == kEdsOpenAlways))
        {
            std::vector<uint8_t> bytes((std::istreambuf_iterator<char>(in)), std::istreambuf_iterator<char>());
            err = Parse(bytes.data(), (uint32_t)bytes.size(), outRef);
        }
        else
            *outRef = NewNode(0, 0, nullptr);
        if (err == EDS_ERR_OK)
        {
            (*outRef)->file = inFileName;
            (*outRef)->access = inDesiredAccess;
        }
        return err;
    }

    EdsError EdsCfpCreateRefFromUserBuffer(const uint8_t* inUserBuffer, uint32_t inBufferSize, EdsNode** outParse)
    {
        EDS_CHECK(outParse);
        if (inUserBuffer == nullptr)
            return EDS_ERR_INVALID_PARAMETER;
        return Parse(inUserBuffer, inBufferSize, outParse);
    }

    EdsError EdsCfpReflectProperty(EdsNode* inRef)
    {
        EDS_CHECK(inRef);
        EdsNode* root = Root(inRef);
        if (root->file.empty() || root->access == kEdsAccessRead)
            return EDS_ERR_NOT_SUPPORTED;
        std::vector<uint8_t> bytes;
        WriteChildren(bytes, root);
        std::ofstream out(root->file, std::ios::binary | std::ios::trunc);
        out.write((const char*)bytes.data(), bytes.size());
        return out ? EDS_ERR_OK : EDS_ERR_NOT_EXIST_OBJECT;
    }

    EdsError EdsCfpGetSerializeSize(EdsNode* inRef, int32_t* outSize)
    {
        EDS_CHECK(inRef);
        if (outSize == nullptr)
            return EDS_ERR_INVALID_PARAMETER;
        std::vector<uint8_t> bytes;
        WriteChildren(bytes, Root(inRef));
        *outSize = (int32_t)bytes.size();
        return EDS_ERR_OK;
    }

    EdsError EdsCfpSerialize(EdsNode* inRef, uint8_t* outRef, int32_t inSize)
    {
        EDS_CHECK(inRef);
        if (outRef == nullptr)
            return EDS_ERR_INVALID_PARAMETER;
        std::vector<uint8_t> bytes;
        WriteChildren(bytes, Root(inRef));
        if (inSize < (int32_t)bytes.size())
            return EDS_ERR_SIZE;
        memcpy(outRef, bytes.data(), bytes.size());
        return EDS_ERR_OK;
    }

    // The stand-in's own key and IV, made from nothing else.
    EdsError EdsCfpGetAESKey(uint8_t* outKey, uint8_t* outIv)
    {
        EDS_CHECK(outKey);
        if (outIv == nullptr)
            return EDS_ERR_INVALID_PARAMETER;
        for (int i = 0; i < 16; i++)
        {
            outKey[i] = (uint8_t)(0x3C + 7 * i);
            outIv[i] = (uint8_t)(0xA5 ^ (11 * i));
        }
        return EDS_ERR_OK;
    }
}
