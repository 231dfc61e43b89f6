/* Stand-in for the USB card reader/issuer (which can't be had here): exports the setupapi.dll and
   kernel32.dll calls the proxy uses and answers FC packets sent through SCSI pass-through.
   State is read on every call from $FC_READER_STATE (default /tmp/fc_reader.state):
   "unplugged" (or no file) | "nocard" | "card SERIAL BANKNO"; an extra word "badreply" spoils checksums. */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

typedef struct { int16_t Length; uint8_t ScsiStatus, PathId, TargetId, Lun, CdbLength, SenseInfoLength, DataIn;
  int32_t DataTransferLength; int32_t TimeOutValue; void* DataBuffer; int32_t SenseInfoOffset; uint8_t Cdb[16]; } SPTD;
typedef struct { SPTD sptd; int64_t Filler; uint8_t SenseBuf[32]; } SPTDWB;

static const char PATH[] = "\\\\?\\usbstor#disk&ven_fc&prod_cardreader&rev_0.4#0001#{53f56307-b6bf-11d0-94f2-00a0c91efb8b}";

typedef struct { int plugged, card, bad; uint32_t serial; char bank[25]; } State;

static State read_state(void)
{
  State s = {0};
  const char* p = getenv("FC_READER_STATE");
  FILE* f = fopen(p && *p ? p : "/tmp/fc_reader.state", "r");
  char line[256] = "", *w[8];
  int n = 0;
  if (!f) return s;
  if (!fgets(line, sizeof line, f)) line[0] = 0;
  fclose(f);
  for (char* t = strtok(line, " \t\r\n"); t && n < 8; t = strtok(NULL, " \t\r\n"))
    if (strcmp(t, "badreply") == 0) s.bad = 1; else w[n++] = t;
  if (n == 0 || strcmp(w[0], "unplugged") == 0) return s;
  s.plugged = 1;
  if (strcmp(w[0], "card") == 0 && n >= 3) {
    s.card = 1;
    s.serial = (uint32_t)strtoul(w[1], NULL, 10);
    strncpy(s.bank, w[2], 24);
  }
  return s;
}

void* SetupDiGetClassDevs(const void* classGuid, uint32_t enumerator, void* hwndParent, int flags)
{
  static int dummy;
  return &dummy;
}

int SetupDiDestroyDeviceInfoList(void* set) { return 1; }

int SetupDiEnumDeviceInterfaces(void* set, void* devInfo, const void* guid, uint32_t memberIndex, void* interfaceData)
{
  return read_state().plugged && memberIndex == 0;
}

int SetupDiGetDeviceInterfaceDetail(void* set, void* interfaceData, void* detail, int detailSize, int* requiredSize, void* devInfoData)
{
  int need = 4 + (int)strlen(PATH) + 1;
  if (requiredSize) *requiredSize = need;
  if (!detail || detailSize < need) return 0;
  memcpy((char*)detail + 4, PATH, strlen(PATH) + 1);
  return 1;
}

int32_t CreateFile(const char* fileName, uint32_t access, uint32_t share, int32_t security, int32_t disposition, int32_t flags, int32_t templ)
{
  return (read_state().plugged && fileName && strcmp(fileName, PATH) == 0) ? 0x100 : -1;
}

int32_t CloseHandle(int32_t h) { return 1; }

static uint8_t reply[1024];
static int reply_len;

/* Build a reply packet: header, data, checksum (spoiled when bad), end mark. */
static void make_reply(uint16_t resp, const uint8_t* data, int len, int bad)
{
  uint8_t sum = 0;
  reply[0] = 0xAA; reply[1] = 0x55;
  reply[2] = len & 0xFF; reply[3] = len >> 8;
  reply[4] = resp & 0xFF; reply[5] = resp >> 8;
  if (len) memcpy(reply + 6, data, len);
  for (int i = 0; i < 6 + len; i++) sum += reply[i];
  reply[6 + len] = (uint8_t)(0x100 - sum) + (bad ? 1 : 0);
  reply[7 + len] = 0x55; reply[8 + len] = 0xAA;
  reply_len = 9 + len;
}

/* Answer one request packet q[0..n) into the kept reply. */
static void handle_request(const uint8_t* q, int n, const State* s)
{
  uint8_t sum = 0, d[29] = {0};
  int len = n >= 9 ? q[2] | q[3] << 8 : 0, cmd;
  if (n < 9 || q[0] != 0xAA || q[1] != 0x55 || 9 + len > n || q[7 + len] != 0x55 || q[8 + len] != 0xAA) {
    make_reply(0x30, NULL, 0, s->bad);
    return;
  }
  for (int i = 0; i < 7 + len; i++) sum += q[i];
  cmd = sum ? -1 : q[4] | q[5] << 8;
  memcpy(d, &s->serial, 4);  /* little-endian host */
  d[4] = (uint8_t)strlen(s->bank);
  memcpy(d + 5, s->bank, d[4]);
  if (cmd == -1) make_reply(0x30, NULL, 0, s->bad);
  else if (cmd == 0x1001) make_reply(0, NULL, 0, s->bad);
  else if (cmd == 0x1002 || cmd == 0x100F) {
    if (!s->card) make_reply(0x50, NULL, 0, s->bad);
    else make_reply(0, d, cmd == 0x1002 ? 4 : 29, s->bad);
  } else make_reply(0x9000, q + 6, len > 1015 ? 1015 : len, s->bad);
}

int32_t DeviceIoControl(void* hDevice, uint32_t code, SPTDWB* in, int32_t inSize, SPTDWB* out, int32_t outSize, int32_t* returned, void* overlapped)
{
  State s = read_state();
  SPTDWB* p = in ? in : out;
  uint8_t* buf;
  int n;
  if (returned) *returned = 0;
  if (!p || !s.plugged) return 0;
  buf = p->sptd.DataBuffer;
  n = p->sptd.DataTransferLength;
  if (!buf || n < 0) return 0;
  switch (p->sptd.Cdb[0]) {
  case 0x87:
    if (n < 2) return 0;
    buf[0] = 0x55; buf[1] = 4;
    break;
  case 0x86:
    handle_request(buf, n, &s);
    break;
  case 0x85:
    memset(buf, 0, n);
    memcpy(buf, reply, reply_len < n ? reply_len : n);
    break;
  default:
    return 0;
  }
  if (returned) *returned = sizeof(SPTDWB);
  return 1;
}
