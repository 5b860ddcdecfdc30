/*
 * Low-level helpers that work on raw 32-bit memory layouts through pointer arithmetic: numeric
 * constants, aligned heap allocation and release, a buffer of 24-byte elements tracked by three
 * int slots, byte-size helpers, and views into a block of doubles. cbm, cci and ccl place the
 * underlying allocation address in the int just below the pointer they return. ccj, ccm, cdk and
 * its siblings always read that int back to free the block, while cbn reads it only for blocks of
 * 4096 bytes or more, so a pointer must be released by the family that allocated it. The buffer
 * helpers share three ints at offsets 0, 4 and 8, read as first, last and end by the size,
 * capacity, growth and release methods. The view builders cgs, cgt and cli compute a start address
 * from the data pointer at offset 0 of the source and the count read by cif, then record the
 * source and indices at fixed offsets.
 */
#pragma warning disable 109
using System;
using System.Runtime.InteropServices;

internal unsafe partial class Module1 {
    internal static double abs(double _Xx) => System.Math.Abs(_Xx);

    /// <summary>
    /// Returns the smallest positive normal double value, about 2.2e-308.
    /// </summary>
    internal static double cat() => 2.2250738585072014E-308;

    /// <summary>
    /// Returns the gap between 1.0 and the next larger double, about 2.2e-16.
    /// </summary>
    internal static double cau() => 2.220446049250313E-16;

    internal static void cbc(std.exception_ptr* self) => __ExceptionPtrDestroy(self);

    /// <summary>
    /// Copies _Rhs into self through __ExceptionPtrCopy and returns self so the call can be
    /// chained.
    /// </summary>
    internal static std.exception_ptr* cbd(std.exception_ptr* self, std.exception_ptr* _Rhs) {
        __ExceptionPtrCopy(self, _Rhs);
        return self;
    }

    /// <summary>
    /// Placement form: no memory is allocated, the given address comes back unchanged and _Size is
    /// ignored.
    /// </summary>
    internal static void* @new(uint _Size, void* _Where) => _Where;

    /// <summary>
    /// The matching placement release does nothing, because the memory belongs to whoever supplied
    /// it.
    /// </summary>
    internal static void delete(void* ptr, void* place) { }

    /// <summary>
    /// Copies _Count bytes from _First2 to _First1 with memmove, which allows the ranges to
    /// overlap; a zero count skips the call and returns _First1 directly.
    /// </summary>
    internal static sbyte* cbf(sbyte* _First1, sbyte* _First2, uint _Count) {
        sbyte* result;
        if (_Count == 0u) {
            result = _First1;
        } else {
            result = (sbyte*)memmove(_First1, _First2, _Count);
        }
        return result;
    }

    internal static void cbg(sbyte* _Left, sbyte* _Right) => *_Left = *_Right;

    internal static void cbh(std._Container_base0* self) { }

    /// <summary>
    /// Clears the first int of self and ignores other, so nothing is carried over from the source.
    /// </summary>
    internal static std._Container_base12* cbi(std._Container_base12* self, std._Container_base12* other) {
        *(int*)self = 0;
        return self;
    }

    /// <summary>
    /// Copies the first int of _Parent into self; with a null parent, self is left untouched.
    /// </summary>
    internal static void cbl(std._Iterator_base12* self, std._Container_base12* _Parent) {
        if (_Parent != null) {
            *(int*)self = *(int*)_Parent;
        }
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static void* cbm(uint _Count, uint _Sz, [MarshalAs(UnmanagedType.U1)] bool _Try_aligned_allocation) {
        // A zero count returns null without allocating anything.
        if (_Count == 0u) return null;

        void* block;
        // Guards the multiplication below: if _Count * _Sz would exceed uint.MaxValue, ixc is
        // called before the product is formed.
        if (uint.MaxValue / _Sz < _Count) ixc();
        uint bytes = _Count * _Sz;
        // Only requests of 4096 bytes or more with the flag set take the over-allocated path. cbn
        // uses the same 4096-byte threshold to decide whether to read a stored address.
        if (_Try_aligned_allocation && 4096u <= bytes) {
            // The 35 spare bytes cover up to 31 bytes of alignment slack plus the 4-byte slot that
            // holds the raw address.
            var padded = bytes + 35u;
            // If adding 35 wrapped around, padded is not larger than bytes and ixc is called.
            if (padded <= bytes) ixc();
            var raw = (uint)@new(padded);
            if (raw == 0u) _invalid_parameter_noinfo_noreturn();
            // (raw + 35) & 0xFFFFFFE0 rounds up to a 32-byte boundary at least 4 bytes past raw.
            // Example: raw 0x1004 gives 0x1027 & ~31 = 0x1020, a 28-byte gap, and raw is written
            // at 0x101C.
            block = (void*)(raw + 35u & 4294967264u);
            *(int*)((byte*)block - 4) = (int)raw;
            return block;
        }
        block = @new(bytes);
        if (block == null) _invalid_parameter_noinfo_noreturn();
        return block;
    }

    /// <summary>
    /// Releases a block from cbm. _Count and _Sz must give the same byte count as the allocation
    /// did, since that product alone decides whether a stored raw address is read.
    /// </summary>
    internal static void cbn(void* _Ptr, uint _Count, uint _Sz) {
        // A count whose byte size would overflow uint is rejected through
        // _invalid_parameter_noinfo_noreturn.
        if (_Count > uint.MaxValue / _Sz) _invalid_parameter_noinfo_noreturn();
        if (4096u <= _Count * _Sz) {
            // Large blocks must be 32-byte aligned, as cbm returns them.
            if (((uint)_Ptr & 31u) != 0u) _invalid_parameter_noinfo_noreturn();
            // Reads the raw address that cbm stored 4 bytes below the block.
            uint raw = (uint)*(int*)((byte*)_Ptr - 4);
            // The stored address must lie 4 to 35 bytes below _Ptr, the range cbm can produce;
            // anything else is rejected before freeing.
            if (!(raw < (uint)_Ptr)) _invalid_parameter_noinfo_noreturn();
            if (4u > (uint)_Ptr - raw) _invalid_parameter_noinfo_noreturn();
            if ((uint)_Ptr - raw > 35u) _invalid_parameter_noinfo_noreturn();
            // The raw address, not the aligned one, is what gets passed to delete.
            _Ptr = (void*)raw;
        }
        delete(_Ptr);
    }

    internal static std.ca* cbo(std.ca* self, std.ca* other) => self;

    internal static std.cl* cce(std.cl* self, std.cl* other) => self;

    internal static Eigen.@internal.noncopyable* ccf(Eigen.@internal.noncopyable* self) => self;

    internal static void ccg(Eigen.@internal.noncopyable* self) { }

    /// <summary>
    /// Allocates size + 16 bytes with malloc and returns raw rounded down to a multiple of 16, plus
    /// 16, with raw saved in the int just before it; ccj releases it. Example: raw 0x1008 gives
    /// 0x1010, and 0x1008 is written at 0x100C.
    /// </summary>
    internal static void* cci(uint size) {
        var raw = malloc(size + 16u);
        // A failed malloc returns null whatever the size.
        if (raw == null) return null;
        void* aligned = (void*)(((int)raw & -16) + 16);
        *(int*)((byte*)aligned - 4) = (int)raw;
        return aligned;
    }

    /// <summary>
    /// Frees the malloc address stored just below ptr; a null ptr is ignored.
    /// </summary>
    internal static void ccj(void* ptr) {
        if (ptr != null) free((void*)*(int*)((byte*)ptr - 4));
    }

    internal static void cck() { }

    /// <summary>
    /// Uses the same aligned scheme as cci, but a failed allocation of a nonzero size calls cch
    /// before returning null; a zero size just returns null.
    /// </summary>
    internal static void* ccl(uint size) {
        var raw = malloc(size + 16u);
        if (raw == null) {
            if (size != 0u) cch();
            return null;
        }
        void* aligned = (void*)(((int)raw & -16) + 16);
        *(int*)((byte*)aligned - 4) = (int)raw;
        return aligned;
    }

    internal static void ccm(void* ptr) {
        if (ptr != null) free((void*)*(int*)((byte*)ptr - 4));
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool ccn(int* abcd, int* vendor) {
        int match;
        if (*(abcd + 1) == *vendor && *(abcd + 3) == *(vendor + 1) && *(abcd + 2) == *(vendor + 2)) {
            match = 1;
        } else {
            match = 0;
        }
        return ((byte)(match)) != 0u;
    }

    /// <summary>
    /// Calls iud when max_std_funcs is 4 or more and iue otherwise, passing the three pointers
    /// through.
    /// </summary>
    internal static void cco(int* l1, int* l2, int* l3, int max_std_funcs) {
        if (max_std_funcs >= 4) {
            iud(l1, l2, l3);
        } else {
            iue(l1, l2, l3);
        }
    }

    /// <summary>
    /// Returns value when it is positive; zero or a negative value yields fallback, so (0, 8) gives
    /// 8.
    /// </summary>
    internal static int ccr(int value, int fallback) {
        int result;
        if (value > 0) {
            result = value;
        } else {
            result = fallback;
        }
        return result;
    }

    /// <summary>
    /// These wrappers cast self and forward to one of cdk, cdl, cdm, cdp or ceb, each of which
    /// frees the pointer held at offset 0.
    /// </summary>
    internal static void ccu(Eigen.df* self) => cdp((Eigen.eb*)self);

    internal static void ccw(Eigen.dh* self) => cdp((Eigen.eb*)self);

    internal static void cda(Eigen.dl* self) => cdm((Eigen.dy*)self);

    internal static void cdc(Eigen.dn* self) => cdk((Eigen.dw*)self);

    internal static void cdd(Eigen.dp* self) => cdm((Eigen.dy*)self);

    internal static void cde(Eigen.dq* self) => cdl((Eigen.dx*)self);

    internal static void cdf(Eigen.dr* self) => ceb((Eigen.em*)self);

    internal static void cdg(Eigen.ds* self) => cdk((Eigen.dw*)self);

    internal static void cdh(Eigen.dt* self) => cdl((Eigen.dx*)self);

    internal static void cdi(Eigen.du* self) => ceb((Eigen.em*)self);

    internal static void cdj(Eigen.dv* self) => cdl((Eigen.dx*)self);

    /// <summary>
    /// Reads the data pointer from the first int of self and frees the malloc address stored 4
    /// bytes below it, matching blocks from cci or ccl; a null pointer is skipped.
    /// </summary>
    internal static void cdk(Eigen.dw* self) {
        double* _Ptr = (double*)*(int*)self;
        if (_Ptr != null) free((void*)*(int*)((byte*)_Ptr - 4));
    }

    /// <summary>
    /// Same release as cdk, typed for an int array.
    /// </summary>
    internal static void cdl(Eigen.dx* self) {
        int* _Ptr = (int*)*(int*)self;
        if (_Ptr != null) free((void*)*(int*)((byte*)_Ptr - 4));
    }

    internal static void cdm(Eigen.dy* self) {
        double* _Ptr = (double*)*(int*)self;
        if (_Ptr != null) free((void*)*(int*)((byte*)_Ptr - 4));
    }

    internal static Eigen.df* cdn(Eigen.di* self) => (Eigen.df*)self;

    internal static void cdp(Eigen.eb* self) {
        double* _Ptr = (double*)*(int*)self;
        if (_Ptr != null) free((void*)*(int*)((byte*)_Ptr - 4));
    }

    /// <summary>
    /// Fills block through cgs, with self as the source and i as the index, and returns block.
    /// </summary>
    internal static Eigen.ef* cdq(Eigen.ec* self, Eigen.ef* block, int i) {
        cgs((Eigen.@internal.ho*)block, (Eigen.df*)self, i);
        return block;
    }

    /// <summary>
    /// Same as cdq, but builds the block with cgt.
    /// </summary>
    internal static Eigen.eg* cdr(Eigen.ec* self, Eigen.eg* block, int i) {
        cgt((Eigen.@internal.hp*)block, (Eigen.df*)self, i);
        return block;
    }

    /// <summary>
    /// Address of element _Pos: the pointer at offset 0 plus _Pos * 24 bytes, with no range check.
    /// </summary>
    internal static Eigen.ej* cdw(std.ei* self, uint _Pos) => (Eigen.ej*)((int)(_Pos * 24u) + *(int*)self);

    /// <summary>
    /// Element count: the pointers at offsets 4 and 0 are subtracted and divided by 24, so 72 bytes
    /// apart gives 3.
    /// </summary>
    internal static uint cdx(std.ei* self) => (uint)((*(int*)((byte*)self + 4) - *(int*)self) / 24);

    internal static void cdy(std.ei* self) => cey(self);

    /// <summary>
    /// Zeroes all three pointer slots, the empty state that cey and the size helpers expect.
    /// </summary>
    internal static std.ei* cea(std.ei* self) {
        *(int*)self = 0;
        *(int*)((byte*)self + 4) = 0;
        *(int*)((byte*)self + 8) = 0;
        return self;
    }

    internal static void ceb(Eigen.em* self) {
        int* _Ptr = (int*)*(int*)self;
        if (_Ptr != null) free((void*)*(int*)((byte*)_Ptr - 4));
    }

    /// <summary>
    /// Writes x, y and z as three consecutive doubles at offsets 0, 8 and 16, filling one 24-byte
    /// element.
    /// </summary>
    internal static Eigen.ej* cec(Eigen.ej* self, double* x, double* y, double* z) {
        *(double*)self = *x;
        *(double*)((byte*)self + 8) = *y;
        *(double*)((byte*)self + 16) = *z;
        return self;
    }

    internal static void cef(std.fx* self) { }

    internal static void ceg(std.gb* self) { }

    internal static void ceh(std.gf* self) { }

    internal static Eigen.ef* cej(Eigen.gg* self) => (Eigen.ef*)self;

    internal static Eigen.ef* cek(Eigen.ef* self, Eigen.df* xpr, int i) {
        cgs((Eigen.@internal.ho*)self, xpr, i);
        return self;
    }

    internal static Eigen.eg* cel(Eigen.eg* self, Eigen.df* xpr, int i) {
        cgt((Eigen.@internal.hp*)self, xpr, i);
        return self;
    }

    internal static Eigen.df* cem(Eigen.gh* self) => (Eigen.df*)self;

    internal static double* cen(Eigen.gi* self) => (double*)self;

    internal static void ceq() { }

    internal static Eigen.gj* cer(Eigen.gj* self) => self;

    /// <summary>
    /// These accessors return the address of a slot, not its value: offset 8 here, offset 4 for cet
    /// and ixr, and offset 0 for ceu and ixs.
    /// </summary>
    internal static Eigen.ej** ces(std.gk* self) => (Eigen.ej**)((byte*)self + 8);

    internal static Eigen.ej** cet(std.gk* self) => (Eigen.ej**)((byte*)self + 4);

    internal static Eigen.ej** ixr(std.gk* self) => (Eigen.ej**)((byte*)self + 4);

    internal static Eigen.ej** ceu(std.gk* self) => (Eigen.ej**)self;

    internal static Eigen.ej** ixs(std.gk* self) => (Eigen.ej**)self;

    internal static std.gl* cev(std.gk* self) => (std.gl*)self;

    internal static std.gk* cew(std.gk* self) {
        *(int*)self = 0;
        *(int*)((byte*)self + 4) = 0;
        *(int*)((byte*)self + 8) = 0;
        return self;
    }

    internal static void cex(std.ei* self, Eigen.ej* _First, Eigen.ej* _Last) { }

    /// <summary>
    /// Frees the storage and then zeroes all three slots, so a second call finds offset 0 empty and
    /// does nothing.
    /// </summary>
    internal static void cey(std.ei* self) {
        uint first = (uint)*(int*)self;
        if (first != 0u) {
            // The count handed to cbn is (offset 8 minus offset 0) / 24. That byte size must equal
            // the one given to cbm for this block, as cbn requires.
            cbn((void*)first, (uint)((*(int*)((byte*)self + 8) - (int)first) / 24), 24u);
            *(int*)self = 0;
            *(int*)((byte*)self + 4) = 0;
            *(int*)((byte*)self + 8) = 0;
        }
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool cfa(std.ei* self, Eigen.ej* _Ptr) {
        int inside;
        if (!((uint)_Ptr >= (uint)*(int*)((byte*)self + 4)) && !((uint)*(int*)self > (uint)_Ptr)) {
            inside = 1;
        } else {
            inside = 0;
        }
        return (byte)inside != 0;
    }

    internal static void cfb(std.gf._Bxty* self) { }

    internal static std.gn* cfc(std.gn* self, std.gn* other, std._Nil tag) => other;

    /// <summary>
    /// Address of the uint at offset 16; ixu returns the same slot, and cgh returns the one at
    /// offset 20.
    /// </summary>
    internal static uint* cfd(std.fx* self) => (uint*)((byte*)self + 16);

    internal static std.gn* cfe(std.fx* self) => (std.gn*)self;

    internal static std.gn* ixv(std.fx* self) => (std.gn*)self;

    internal static void cfi(Eigen.@internal.gs* self) { }

    internal static void cfj(Eigen.@internal.gt* self) { }

    internal static void cfk(Eigen.@internal.gu* self) { }

    /// <summary>
    /// Address of element index in the double array whose pointer sits at offset 0: base + index *
    /// 8.
    /// </summary>
    internal static double* cfl(Eigen.@internal.gt* self, int index) {
        return (double*)(index * 8 + *(int*)self);
    }

    internal static Eigen.gv* cfn(Eigen.gv* self) => self;

    internal static Eigen.gw* cfo(Eigen.gw* self, Eigen.df* xpr, int i) {
        cgs((Eigen.@internal.ho*)self, xpr, i);
        return self;
    }

    internal static Eigen.gx* cfp(Eigen.gx* self, Eigen.df* xpr, int i) {
        cgt((Eigen.@internal.hp*)self, xpr, i);
        return self;
    }

    internal static Eigen.gi* cfq(Eigen.gi* self) => self;

    internal static Eigen.ej* cfr(Eigen.gy* self) => (Eigen.ej*)self;

    internal static Eigen.gz* cfs(Eigen.gz* self) => self;

    internal static std.gl* cft(std.ha* self) => (std.gl*)self;

    /// <summary>
    /// Releases _Count 24-byte elements through cbn.
    /// </summary>
    internal static void cfu(std.gl* self, Eigen.ej* _Ptr, uint _Count) => cbn(_Ptr, _Count, 24u);

    internal static std.hb* cfv(std.gk* self) => (std.hb*)self;

    internal static std.hb* ixz(std.gk* self) => (std.hb*)self;

    internal static void cfw(std.gk* self) { }

    /// <summary>
    /// The grown capacity is the current capacity plus half of it, unless that would pass
    /// 178956970, in which case grown is 0; the larger of grown and _Count is returned. Example:
    /// capacity 10 gives 15, so _Count 12 yields 15 and _Count 20 yields 20.
    /// </summary>
    internal static uint cfz(std.ei* self, uint _Count) {
        uint result, grown;
        uint capacity = (uint)((*(int*)((byte*)self + 8) - *(int*)self) / 24);
        uint half = capacity >> 1;
        // The check is written as a subtraction so it cannot overflow the way half + capacity
        // could.
        if (178956970u - half < capacity) {
            grown = 0u;
        } else {
            grown = half + capacity;
        }
        result = grown;
        uint chosen;
        if (grown >= _Count) {
            chosen = result;
        } else {
            chosen = _Count;
        }
        result = chosen;
        return result;
    }

    internal static void cga(std.ei* self, Eigen.ej* _First, Eigen.ej* _Last) { }

    /// <summary>
    /// 178956970 is uint.MaxValue / 24 rounded down, the largest count whose 24-byte size fits in a
    /// uint.
    /// </summary>
    internal static uint cgb(std.ei* self) => 178956970u;

    /// <summary>
    /// Unused slots: the bytes between offset 4 and offset 8, divided by 24.
    /// </summary>
    internal static uint cgc(std.ei* self) => (uint)((*(int*)((byte*)self + 8) - *(int*)((byte*)self + 4)) / 24);

    internal static std.gn* cgd(std.gb* self) => (std.gn*)self;

    internal static std.gn* iya(std.gb* self) => (std.gn*)self;

    internal static std.hj* cgf(std.hj* self, std.hj* _Al) => self;

    /// <summary>
    /// Byte release: cbn with element size 1, so the count alone decides whether the header is
    /// checked.
    /// </summary>
    internal static void cgg(std.gn* self, sbyte* _Ptr, uint _Count) => cbn(_Ptr, _Count, 1u);

    internal static uint* cgh(std.fx* self) => (uint*)((byte*)self + 20);

    internal static uint* ixu(std.fx* self) => (uint*)((byte*)self + 16);

    internal static std.gf._Bxty* cgi(std.fx* self) => (std.gf._Bxty*)self;

    internal static std.gf* cgj(std.fx* self) => (std.gf*)self;

    internal static std.gf* iyc(std.fx* self) => (std.gf*)self;

    /// <summary>
    /// Clamps _Size to what remains after _Off in the length stored at offset 16. Example: length
    /// 10, _Off 3 and _Size 20 give 7. An _Off greater than the length wraps the unsigned
    /// subtraction to a large value.
    /// </summary>
    internal static uint cgo(std.cb* self, uint _Off, uint _Size) {
        uint remaining = (uint)*(int*)((byte*)self + 16) - _Off;
        uint result;
        if (_Size > remaining) {
            result = remaining;
        } else {
            result = _Size;
        }
        return result;
    }

    internal static Eigen.hn* cgr(Eigen.hn* self) => self;

    /// <summary>
    /// Builds a view at index i of xpr: offset 0 gets the address of the i-th double, offset 8 the
    /// int from xpr offset 8, offset 12 xpr itself, offsets 16 and 20 the values i and 0, and
    /// offset 24 the constant 1. Example: i = 2 points 16 bytes past the data.
    /// </summary>
    internal static Eigen.@internal.ho* cgs(Eigen.@internal.ho* self, Eigen.df* xpr, int i) {
        int stride = *(int*)((byte*)xpr + 8);
        *(int*)self = i * 8 + (*(int*)xpr);
        *(int*)((byte*)self + 8) = stride;
        *(int*)((byte*)self + 12) = (int)xpr;
        *(int*)((byte*)self + 16) = i;
        *(int*)((byte*)self + 20) = 0;
        *(int*)((byte*)self + 24) = 1;
        return self;
    }

    /// <summary>
    /// The start lies i * stride doubles past the data, with stride read from xpr offset 4 through
    /// cif. Offset 4 keeps that same count, offsets 16 and 20 hold 0 and i, and offset 24 is
    /// refilled from the owner recorded at offset 12. Example: stride 3 and i = 2 give 48 bytes.
    /// </summary>
    internal static Eigen.@internal.hp* cgt(Eigen.@internal.hp* self, Eigen.df* xpr, int i) {
        Eigen.df* owner;
        int stride;
        int rowCount = *(int*)((byte*)xpr + 4);
        stride = cif((Eigen.ec*)xpr);
        *(int*)self = stride * i * 8 + *(int*)xpr;
        *(int*)((byte*)self + 4) = rowCount;
        *(int*)((byte*)self + 12) = (int)xpr;
        *(int*)((byte*)self + 16) = 0;
        *(int*)((byte*)self + 20) = i;
        owner = (Eigen.df*)*(int*)((byte*)self + 12);
        *(int*)((byte*)self + 24) = cif((Eigen.ec*)owner);
        return self;
    }

    internal static Eigen.@internal.hq* cgu(Eigen.@internal.hq* self) => self;

    internal static Eigen.hr* cgv(Eigen.hr* self) => self;

    internal static std.hb* cgw(std.ha* self) => (std.hb*)self;

    internal static std.hb* iyd(std.ha* self) => (std.hb*)self;

    internal static uint cgx(std.gl* self, std._Nil tag) => 178956970u;

    internal static Eigen.ej* cgy(std.gl* self, uint _Count) => (Eigen.ej*)cbm(_Count, 24u, true);

    internal static Eigen.ej** ixq(std.gk* self) => (Eigen.ej**)((byte*)self + 8);

    internal static std.gl* ixt(std.gk* self) => (std.gl*)self;

    internal static uint cgz(std.ei* self) => (uint)((*(int*)((byte*)self + 8) - *(int*)self) / 24);

    internal static void cha(std.hs* self, Eigen.ej* _Ptr, uint _Count) => cbn(_Ptr, _Count, 24u);

    internal static std.gf* chb(std.gb* self) => (std.gf*)self;

    internal static std.gf* iye(std.gb* self) => (std.gf*)self;

    /// <summary>
    /// Returns uint.MaxValue - 1.
    /// </summary>
    internal static uint che(std.cb* self) => 4294967294u;

    internal static std.hk* chf(std.hk* self, std.hk* other) => self;

    internal static void chg(std.hj* self, sbyte* _Ptr, uint _Count) => cbn(_Ptr, _Count, 1u);

    internal static std.hj* chh(std.hj* self, std.hj* other) => self;

    internal static Eigen.@internal.gu* chi(Eigen.@internal.gu* self) => self;

    internal static Eigen.@internal.hv* chj(Eigen.@internal.hv* self, int v) => self;

    /// <summary>
    /// Only the data pointer and cols are written into self; rows does not reach it.
    /// </summary>
    internal static Eigen.hw* chk(Eigen.hw* self, double* dataPtr, int rows, int cols) {
        *(int*)self = (int)dataPtr;
        *(int*)((byte*)self + 8) = cols;
        return self;
    }

    internal static void chl(Eigen.@internal.ho* self) => *(int*)((byte*)self + 24) = 1;

    internal static Eigen.@internal.hx* chm(Eigen.@internal.hx* self, int value) {
        *(int*)self = value;
        return self;
    }

    /// <summary>
    /// Only the data pointer and rows are written into self; cols does not reach it.
    /// </summary>
    internal static Eigen.hy* chn(Eigen.hy* self, double* dataPtr, int rows, int cols) {
        *(int*)self = (int)dataPtr;
        *(int*)((byte*)self + 4) = rows;
        return self;
    }

    /// <summary>
    /// Refreshes offset 24 from the owner's cif value, which is also the last step of cgt and cli.
    /// </summary>
    internal static void cho(Eigen.@internal.hp* self) {
        Eigen.df* owner = (Eigen.df*)*(int*)((byte*)self + 12);
        *(int*)((byte*)self + 24) = cif((Eigen.ec*)owner);
    }

    internal static double* chp(Eigen.dh* self) => (double*)*(int*)self;

    internal static int chq(Eigen.dh* self) => *(int*)((byte*)self + 8);

    internal static int chr(Eigen.dh* self) => *(int*)((byte*)self + 4);

    internal static int chs(Eigen.hz* self) => 3;

    internal static double* cht(Eigen.gj* self) => (double*)self;

    internal static std.gl* ixy(std.ha* self) => (std.gl*)self;

    internal static uint chu(std.hs* _Al) => 178956970u;

    internal static Eigen.ej* chv(std.hs* self, uint _Count) => (Eigen.ej*)cbm(_Count, 24u, true);

    internal static int chw(Eigen.df* self) => cif((Eigen.ec*)self);

    internal static int chx(Eigen.df* self) => 1;

    internal static uint chy(std.gn* self, std._Nil tag) => uint.MaxValue;

    /// <summary>
    /// Byte allocation through cbm with the aligned flag set, so requests of 4096 bytes or more get
    /// the 32-byte-aligned layout with a header.
    /// </summary>
    internal static sbyte* chz(std.gn* self, uint _Count) => (sbyte*)cbm(_Count, 1u, true);

    internal static Eigen.ib* cia(Eigen.ib* self, double* dataPtr, int rows, int cols) {
        *(int*)self = (int)dataPtr;
        *(int*)((byte*)self + 8) = cols;
        return self;
    }

    internal static Eigen.ic* cib(Eigen.ic* self, double* dataPtr, int rows, int cols) {
        *(int*)self = (int)dataPtr;
        *(int*)((byte*)self + 4) = rows;
        return self;
    }

    internal static double* cic(Eigen.eb* self) => (double*)*(int*)self;

    internal static int cid(Eigen.eb* self) => *(int*)((byte*)self + 8);

    internal static int cie(Eigen.eb* self) => *(int*)((byte*)self + 4);

    internal static int cif(Eigen.ec* self) => *(int*)((byte*)self + 4);

    internal static double* ixp(Eigen.gi* self) => (double*)self;

    internal static Eigen.ej* ixx(Eigen.gy* self) => (Eigen.ej*)self;

    internal static uint cig(std.hs* self) => 178956970u;

    internal static int cih(Eigen.ej* self) => 3;

    internal static uint cii(std.hj* _Al) => uint.MaxValue;

    internal static sbyte* cij(std.hj* self, uint _Count) => (sbyte*)cbm(_Count, 1u, true);

    internal static Eigen.dz* cik(Eigen.dz* self) => self;

    internal static Eigen.@internal.ii* cil(Eigen.@internal.ii* self, int v) => self;

    internal static Eigen.ij* cim(Eigen.ij* self) => self;

    /// <summary>
    /// Product of the ints at offsets 8 and 4; for example, 3 and 4 give 12.
    /// </summary>
    internal static int cin(Eigen.gh* self) => *(int*)((byte*)self + 8) * *(int*)((byte*)self + 4);

    internal static int cio(Eigen.gh* self) => *(int*)((byte*)self + 8);

    internal static int cip(Eigen.gh* self) => *(int*)((byte*)self + 4);

    internal static int ciq(Eigen.hr* self) => 3;

    internal static uint cir(std.hj* self) => uint.MaxValue;

    internal static Eigen.ik* cis(Eigen.ik* self) => self;

    internal static Eigen.il* cit(Eigen.il* self) => self;

    internal static Eigen.df* ixo(Eigen.gh* self) => (Eigen.df*)self;

    internal static int ciu(Eigen.gy* self) => 3;

    internal static int civ(Eigen.gy* self) => 1;

    internal static int ciw(Eigen.gy* self) => 3;

    internal static int cix(Eigen.gj* self) => 1;

    internal static int ciy(Eigen.gj* self) => 3;

    internal static int ciz() => 1;

    internal static int cja() => 3;

    /// <summary>
    /// Swaps the two ints through a temporary.
    /// </summary>
    internal static void cjb(int* _Left, int* _Right) {
        int tmp = *_Left;
        *_Left = *_Right;
        *_Right = tmp;
    }

    /// <summary>
    /// Returns the pointer to the larger value; on a tie, _Left is returned.
    /// </summary>
    internal static int* cjc(int* _Left, int* _Right) {
        int* result;
        if (*_Left >= *_Right) {
            result = _Left;
        } else {
            result = _Right;
        }
        return result;
    }

    /// <summary>
    /// Selects the last n of the count at self offset 8 through cli: start row 0, start column
    /// count - n, and the rows taken from offset 4. Example: a count of 5 with n = 2 starts at 3.
    /// </summary>
    internal static Eigen.it* cji(Eigen.ec* self, Eigen.it* block, int n) {
        cli((Eigen.@internal.jf*)block, (Eigen.df*)self, 0, *(int*)((byte*)self + 8) - n, *(int*)((byte*)self + 4), n);
        return block;
    }

    /// <summary>
    /// Frees through the header written by cci or ccl; size is ignored.
    /// </summary>
    internal static void cjk(double* ptr, uint size) {
        if (ptr != null) free((void*)*(int*)((byte*)ptr - 4));
    }

    internal static void cjl(int* ptr, uint size) {
        if (ptr != null) free((void*)*(int*)((byte*)ptr - 4));
    }

    internal static Eigen.ej* cjm(Eigen.ej* _Val) => _Val;

    internal static Eigen.ej* cjn(Eigen.ej* _Ptr) => _Ptr;

    internal static Eigen.ej* cjo(Eigen.ej* _Arg) => _Arg;

    internal static std.gn* cjq(std.gn* _Arg) => _Arg;

    /// <summary>
    /// Zeroes all three slots; tag only selects this overload.
    /// </summary>
    internal static std.ha* cjs(std.ha* self, std._Zero_then_variadic_args_t tag) {
        *(int*)self = 0;
        *(int*)((byte*)self + 4) = 0;
        *(int*)((byte*)self + 8) = 0;
        return self;
    }

    internal static std.gn* cjt(std.gn* self, std.hj* _Right) => self;

    internal static sbyte** cju(sbyte** _Val) => _Val;

    internal static void cjv(std.gn* self, sbyte** _Ptr) { }

    internal static sbyte* cjw(sbyte* _Ptr) => _Ptr;

    /// <summary>
    /// Copies the int that _Val points at into _Ptr when _Ptr is not null.
    /// </summary>
    internal static void cjx(std.gn* self, sbyte** _Ptr, sbyte** _Val) {
        if (_Ptr != null) {
            *(int*)_Ptr = *(int*)_Val;
        }
    }

    /// <summary>
    /// Forwards the range and destination to cnj, passing self reinterpreted as std.gl.
    /// </summary>
    internal static Eigen.ej* cjy(std.ei* self, Eigen.ej* _First, Eigen.ej* _Last, Eigen.ej* _Ptr) => cnj(_First, _Last, _Ptr, (std.gl*)self);

    internal static void cjz(Eigen.ej* _First, Eigen.ej* _Last, std.gl* _Al) { }

    internal static void cka() { }

    internal static void ckb(int* value) { }

    internal static void ckc(Eigen.ib* self, void* ptr) { }

    internal static void ckd(Eigen.ic* self, void* ptr) { }

    internal static Eigen.it* ckf(Eigen.iu* self) => (Eigen.it*)self;

    internal static int ckg(Eigen.jc* self) => *(int*)((byte*)self + 8);

    internal static int ckh(Eigen.jc* self) => 1;

    internal static Eigen.ea* cki(Eigen.jc* self) => (Eigen.ea*)self;

    internal static int ckj(Eigen.gg* self) => *(int*)((byte*)self + 8);

    internal static Eigen.ef* ixn(Eigen.gg* self) => (Eigen.ef*)self;

    internal static Eigen.eg* ckk(Eigen.jd* self) => (Eigen.eg*)self;

    internal static Eigen.it* ckm(Eigen.it* self, Eigen.df* xpr, int startRow, int startCol, int blockRows, int blockCols) {
        cli((Eigen.@internal.jf*)self, xpr, startRow, startCol, blockRows, blockCols);
        return self;
    }

    internal static void ckn() { }

    internal static Eigen.dh* cko(Eigen.dh* self) {
        *(int*)self = 0;
        *(int*)((byte*)self + 4) = 0;
        *(int*)((byte*)self + 8) = 0;
        return self;
    }

    internal static std.hb* ckp(std.hb* self) {
        *(int*)self = 0;
        *(int*)((byte*)self + 4) = 0;
        *(int*)((byte*)self + 8) = 0;
        return self;
    }

    internal static std.gl* ckq(std.gl* self) => self;

    internal static Eigen.je* cku(Eigen.je* self, Eigen.df* xpr, int startRow, int startCol, int blockRows, int blockCols) {
        cli((Eigen.@internal.jf*)self, xpr, startRow, startCol, blockRows, blockCols);
        return self;
    }

    internal static Eigen.ea* iyh(Eigen.jc* self) => (Eigen.ea*)self;

    internal static int ckw(Eigen.ea* self) => *(int*)((byte*)self + 8);

    internal static int ckx(Eigen.ea* self) => 1;

    internal static int cky(Eigen.gg* self) => *(int*)((byte*)self + 8);

    internal static int ckz(Eigen.gg* self) => 1;

    internal static Eigen.eb* cla(Eigen.eb* self) {
        *(int*)self = 0;
        *(int*)((byte*)self + 4) = 0;
        *(int*)((byte*)self + 8) = 0;
        return self;
    }

    internal static Eigen.ip* clc(Eigen.ip* self) => self;

    internal static std.hs* cld(std.hs* self) => self;

    /// <summary>
    /// Zeroes the two ints at offsets 0 and 4.
    /// </summary>
    internal static Eigen.dn* cle(Eigen.dn* self) {
        *(int*)self = 0;
        *(int*)((byte*)self + 4) = 0;
        return self;
    }

    internal static Eigen.dl* clf(Eigen.dl* self) {
        *(int*)self = 0;
        *(int*)((byte*)self + 4) = 0;
        return self;
    }

    /// <summary>
    /// Zeroes the three ints at offsets 0, 4 and 8.
    /// </summary>
    internal static Eigen.df* clg(Eigen.df* self) {
        *(int*)self = 0;
        *(int*)((byte*)self + 4) = 0;
        *(int*)((byte*)self + 8) = 0;
        return self;
    }

    internal static std.gf._Bxty* clh(std.gf._Bxty* self) => self;

    /// <summary>
    /// The start address is (cif(xpr) * startCol + startRow) doubles past the data of xpr. Example:
    /// cif 4, row 1 and col 2 give 9 doubles, or 72 bytes. Offsets 4, 12, 16 and 20 hold blockRows,
    /// xpr, startRow and startCol; blockCols is not stored.
    /// </summary>
    internal static Eigen.@internal.jf* cli(Eigen.@internal.jf* self, Eigen.df* xpr, int startRow, int startCol, int blockRows, int blockCols) {
        Eigen.df* owner;
        double* data = (double*)*(int*)xpr;
        *(int*)self = (cif((Eigen.ec*)xpr) * startCol + startRow) * 8 + (int)data;
        *(int*)((byte*)self + 4) = blockRows;
        *(int*)((byte*)self + 12) = (int)xpr;
        *(int*)((byte*)self + 16) = startRow;
        *(int*)((byte*)self + 20) = startCol;
        // Offset 24 takes its value from the owner just written at offset 12, which is xpr.
        owner = (Eigen.df*)*(int*)((byte*)self + 12);
        *(int*)((byte*)self + 24) = cif((Eigen.ec*)owner);
        return self;
    }

    internal static void clj() { }

    /// <summary>
    /// Zeroes the two ints at offsets 0 and 4.
    /// </summary>
    internal static Eigen.ds* clk(Eigen.ds* self) {
        *(int*)self = 0;
        *(int*)((byte*)self + 4) = 0;
        return self;
    }
}
#pragma warning restore 109
