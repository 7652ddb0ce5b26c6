/*
 * Stand-in for the camera SDK (BrileLinBase.dll and BrileLin.dll), which is not on these machines.
 * It is not the SDK: it simulates a few cameras so that every call of ObvaRixNet can run.
 * Shared between the two libraries: BrileLin.dll is linked against BrileLinBase.dll, so both see
 * one set of devices. Layouts follow Marshal.SizeOf of the C# structs in ObvaRixNet.
 */
#ifndef BRILELIN_STUB_H
#define BRILELIN_STUB_H

#include <stdint.h>
#include <stdio.h>
#include <pthread.h>

#define API __attribute__((visibility("default")))

/* return codes, as listed in BrileLinBase.cs */
#define BL_OK 0u
#define BL_E_INCORRECT_INIT_OBJECT 100100001u
#define BL_E_PARAM_INVALID 100100002u
#define BL_E_MODIFY_IP_ADDRESS_FAILED 100100007u
#define BL_E_CREATE_FAILED 100100009u
#define BL_E_NOT_FOUND 100100011u
#define BL_E_NOT_SUPPORT 100100015u
#define BL_E_NOT_OPEN 100100016u
#define BL_E_ALREADY_OPEN 100100017u
#define BL_E_OCCUPANCY 100100018u
#define BL_E_NOT_GRABBING 100100021u
#define BL_E_ALREADY_GRABBING 100100022u
#define BL_E_GRAB_TIMEOUT 100100024u
#define BL_E_GRAB_INTERRUPTED 100100028u
#define BL_E_FILE_OPEN_FAILED 100100034u
#define BL_E_NODE_XML_TYPE 100100040u
#define BL_E_NODE_NAME_INVALID 100100041u
#define BL_E_NODE_READ_FORBIDDEN 100100042u
#define BL_E_NODE_WRITE_FORBIDDEN 100100043u
#define BL_E_NODE_TYPE_UNMATCH 100100045u
#define BL_E_NODE_VALUE 100100046u
#define BL_E_IMAGE_INVALID 100100050u
#define BL_E_IMAGE_TYPE_NOT_SUPPORT 100100052u
#define BL_E_IMAGE_SAVE_FAILED 100100058u
#define BL_E_INSUFFICIENT_MEMORY_LENGTH 100100073u

enum { TL_GIGE = 1, TL_USB3 = 2, TL_CL = 4, TL_CXP = 8 };
enum { DEV_2D = 2, DEV_LS = 5 };
enum { XML_CAMERA = 0, XML_CARD = 1, XML_DS = 4 };
enum { NODE_BOOL = 1, NODE_INT = 2, NODE_FLOAT = 3, NODE_ENUM = 4, NODE_CMD = 5, NODE_STRING = 6 };
enum { ACC_RO = 3, ACC_RW = 4, ACC_WO = 2 };
enum { STRATEGY_ONEBYONE = 0, STRATEGY_LATEST = 1, STRATEGY_UPCOMING = 2 };
#define PIX_MONO8 0x1080001
#define PIX_MONO12 0x1100005
#define PIX_RGB8 0x2180014
#define PIX_BGR8 0x2180015
#define PIX_BAYERRG8 0x1080009
#define EVENT_FRAME_SKIP 5001

/* the C# structs, byte for byte */
typedef struct { uint32_t eTLType, eDevType; uint8_t aucRsvExt[256]; uint8_t unDevInfo[2048]; } DevInfo;
typedef struct { uint32_t uCount; DevInfo astDevInfo[256]; } DevInfoList;
typedef struct {
    char ucStatus, aucName[64], aucManufactureName[32], aucModelName[32], aucVersion[32];
    char aucUserDefineName[16], aucSerialNumber[16];
    uint8_t aucDeviceMac[6];
    uint32_t uDeviceIp, uDeviceSubnetMask, uDeviceGateway, uAdapterIp, uAdapterMask;
    char aucAdapterName[260];
} GigEInfo;
typedef struct {
    char ucStatus, aucName[64], aucManufactureName[64], aucModelName[64], aucVersion[64];
    char aucUserDefineName[64], aucSerialNumber[64], aucGuid[64], aucUsb3Version[64], aucGenCPVersion[64];
} Usb3Info;
typedef struct {
    char ucCardStatus, aucCardName[64], aucCardManufacture[64], aucCardModel[64], aucCardVersion[64];
    char aucCardUserDefineName[64], aucCardSerialNumber[64], ucCamStatus, ucCamType;
    uint32_t uCamBaud;
    char aucCamManufacture[64], aucCamFamily[64], aucCamModel[64], aucCamVersion[64];
    char aucCamSerialNumber[64], aucCamSerialPort[64], aucCamProtocol[256];
} CLInfo;
typedef struct { uint64_t ullId, ullTick; void *pvData; uint64_t ullLen; } Event;
typedef void (*EventCb)(Event *evt, void *user);
typedef void (*PayloadCb)(void *payload, void *user);

/* a camera model, as discovered */
typedef struct {
    uint32_t tl, devType;
    const char *model, *serial;
    int sensorW, sensorH, pixelFormat;
    uint32_t ip, mask, gateway; /* GigE only, network byte order as the SDK hands it out */
    int openedBy; /* number of handles that have it open: 0 or 1 */
} Camera;

/* a feature node of a device */
typedef struct { const char *name; int64_t val; } EnumEntry;
typedef struct {
    const char *name;
    int type, xml, access, vis;
    int64_t ival, imin, imax, iinc;
    double fval, fmin, fmax, finc;
    const EnumEntry *entries;
    char sval[64];
} Node;

#define MAX_NODES 32
#define QUEUE_MAX 64

/* one frame as the camera made it; pixels are generated when it is handed out */
typedef struct { uint64_t id, timestamp; int w, h, offx, offy, pix, reverse; double exposure, gain; } Frame;

typedef struct Device {
    Camera *cam;
    pthread_mutex_t lock;
    pthread_cond_t cond;
    int opened, clOpened, grabbing, triggers, xmlMask;
    Node nodes[MAX_NODES];
    int nodeCount;
    uint32_t strategy, timeout, bufferCount, outstanding;
    Frame queue[QUEUE_MAX];
    int queued;
    uint64_t produced, delivered, bytes, thrown;
    pthread_t producer;
    int generation; /* of the producer, so that one left over from a stop ends */
    EventCb eventCb; void *eventUser;
    PayloadCb payloadCb; void *payloadUser; int autoFree;
    FILE *record;
    int recW, recH, recPix;
    uint32_t recFrames;
} Device;

typedef struct Payload {
    Device *dev;
    Frame frame;
    uint8_t *data;
    size_t size;
    uint64_t chunkId, chunkTime;
} Payload;

/* shared by both libraries (BrileLinBase.dll exports them) */
API Device *bl_device(void *h); /* NULL when h is no live handle */
API void bl_log(const char *fmt, ...);
API Node *bl_node(Device *d, int xml, const char *name);
API int64_t bl_int(Device *d, const char *name); /* camera node values, 0 when absent */
API double bl_float(Device *d, const char *name);
API uint64_t bl_now_us(void);
API void bl_start_grab(Device *d); /* both called with d->lock held */
API void bl_stop_grab(Device *d);
API double bl_frame_period_us(Device *d);
API Payload *bl_make_payload(Device *d, const Frame *f); /* with d->lock held; counts it as outstanding */
API void bl_free_payload(Payload *p);

#endif
