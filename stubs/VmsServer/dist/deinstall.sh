#!/bin/bash
# Stand-in for the vendor's deinstall.sh, which can't be had here: it removes nothing, and only
# reports what it was asked. Argument: the WSL user.
echo "deinstall.sh: user $1"
