#!/bin/bash
# Stand-in for the vendor's install.sh, which can't be had here: it installs nothing, and only
# reports what it was asked. Arguments: the WSL user, then the main, config and web file names.
echo "install.sh: user $1, main file $2, config file $3, web file $4"
