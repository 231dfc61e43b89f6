/* Stand-in (LD_PRELOAD) for a serial device's modem-control lines (which a pty can't have):
   when the real ioctl refuses TIOCMGET/SET/BIS/BIC with ENOTTY, keep the bits in a per-fd table. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>

static int bits[4096];

int ioctl(int fd, unsigned long request, ...)
{
  static int (*real)(int, unsigned long, ...);
  va_list ap;
  void* arg;
  int saved = errno, r, *v;
  va_start(ap, request);
  arg = va_arg(ap, void*);
  va_end(ap);
  if (!real) real = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");
  r = real(fd, request, arg);
  if (r != -1 || errno != ENOTTY || fd < 0 || fd >= (int)(sizeof bits / sizeof bits[0]) || !arg)
    return r;
  v = arg;
  switch (request) {
  case TIOCMGET: *v = bits[fd]; break;
  case TIOCMSET: bits[fd] = *v; break;
  case TIOCMBIS: bits[fd] |= *v; break;
  case TIOCMBIC: bits[fd] &= ~*v; break;
  default: return r;
  }
  errno = saved;
  return 0;
}
