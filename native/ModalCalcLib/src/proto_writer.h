// Minimal protobuf (proto3) wire-format writer for the stabChartData file.
#pragma once
#include <cstdint>
#include <cstring>
#include <vector>

namespace pb {
struct Writer {
    std::vector<uint8_t> bytes;
    void Raw(uint64_t v) {
        while (v >= 0x80) { bytes.push_back((uint8_t)(v | 0x80)); v >>= 7; }
        bytes.push_back((uint8_t)v);
    }
    void Tag(int field, int wireType) { Raw(((uint64_t)field << 3) | (uint64_t)wireType); }
    void Varint(int field, uint64_t v) {
        if (v == 0) return;  // proto3 default
        Tag(field, 0);
        Raw(v);
    }
    void Fixed64(uint64_t v) {
        for (int i = 0; i < 8; i++) bytes.push_back((uint8_t)(v >> (8 * i)));
    }
    void Double(int field, double d) {
        if (d == 0.0) return;  // proto3 default
        uint64_t v;
        std::memcpy(&v, &d, 8);
        Tag(field, 1);
        Fixed64(v);
    }
    void PackedDoubles(int field, const std::vector<double> &values) {
        if (values.empty()) return;
        Tag(field, 2);
        Raw(values.size() * 8);
        for (double d : values) {
            uint64_t v;
            std::memcpy(&v, &d, 8);
            Fixed64(v);
        }
    }
    void Message(int field, const Writer &m) {
        Tag(field, 2);
        Raw(m.bytes.size());
        bytes.insert(bytes.end(), m.bytes.begin(), m.bytes.end());
    }
};
}  // namespace pb
