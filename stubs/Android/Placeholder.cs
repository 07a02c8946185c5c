namespace Android { }
